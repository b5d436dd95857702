/*
 * Writes one shape to a .mesh file the user chooses, through MeshWriter. The save dialog asks
 * before overwriting, and cancelling it writes nothing. CanUnExecute returns false, so the export
 * is not offered for undo.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.Data.Model;
    using System.IO;
    using System.Windows;
    using Milabex.WPF.Localization;

    public class ExportMeshAction : LayoutAction
    {
        private IShape shape;

        public ExportMeshAction(LayoutManager layoutManager, IShape shape) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Export_Mesh");
            this.shape = shape;
        }

        #region LayoutAction

        protected override void ExecuteCore()
        {
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Filter = "Mesh Document (*.mesh)| *.mesh";
                dialog.CheckFileExists = false;
                dialog.CheckPathExists = true;
                dialog.OverwritePrompt = true;
                dialog.AddExtension = true;
                dialog.ValidateNames = true;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // File.Create makes a new file or truncates an existing one. The using block
                    // closes the stream even if MeshWriter throws.
                    using (var stream = File.Create(dialog.FileName))
                    {
                        MeshWriter.Write(stream, shape);
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
        }

        /// <summary>
        /// No layout state changes, so undo has nothing to reverse.
        /// </summary>
        public override bool CanUnExecute()
        {
            return false;
        }

        #endregion LayoutAction
    }
}
