/*
 * Asks for a file name and writes the given shape there through XamlWriter. Cancelling writes
 * nothing, and the export cannot be undone.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class ExportXAMLAction : LayoutAction
    {
        IShape shape;

        public ExportXAMLAction(LayoutManager layoutManager, IShape shape) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Export_XAML");
            this.shape = shape;
        }

        protected override void ExecuteCore()
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                // Only .xaml is offered, and AddExtension appends it when the chosen name lacks
                // one.
                sfd.Filter = "XAML Document (*.xaml)| *.xaml";
                sfd.CheckFileExists = false;
                sfd.CheckPathExists = true;
                sfd.OverwritePrompt = true;
                sfd.AddExtension = true;
                sfd.ValidateNames = true;

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // File.Create replaces an existing file, after the dialog's overwrite prompt
                    // has already asked. The using block closes the stream even if writing fails.
                    using (Stream s = File.Create(sfd.FileName))
                        XamlWriter.Write(s, shape);

                }
            }
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }

        public override bool CanUnExecute()
        {
            return false;
        }
    }
}
