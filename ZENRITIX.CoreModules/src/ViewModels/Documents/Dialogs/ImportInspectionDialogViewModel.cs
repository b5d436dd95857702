/*
 * A dialog that collects the path of an existing .cmx export file and reports success through
 * DialogResult. It does not read the file itself, so the caller that opened the dialog reads
 * Filename once DialogResult is true.
 */
using Milabex.WPF.Commands;
using Milabex.WPF.Localization;
using Milabex.WPF.Messaging;
using Milabex.WPF.Services;
using System;
using ZENRITIX.Core.ViewModels;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.Dialogs
{
    public class ImportInspectionDialogViewModel : DialogViewModel
    {
        private string filename;
        public string Filename
        {
            get { return filename; }
            set { Set(() => this.Filename, ref filename, value); }
        }

        public ImportInspectionDialogViewModel()
            : base()
        {

        }

        public ICommand BrowseCommand { get; private set; }
        /// <summary>
        /// CheckFileExists makes the open dialog refuse names that don't exist, and the filter
        /// offers only .cmx files. Filename changes only when the user confirms.
        /// </summary>
        public void DoBrowse(object param)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.CheckFileExists = true;
            dialog.Filter = "ZENRITIX Export Files (*.cmx)|*.cmx";
            var result = dialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                this.Filename = dialog.FileName;
            }
        }

        public ICommand ImportCommand { get; private set; }
        /// <summary>
        /// Only a null, empty or whitespace name is rejected, and in that case the dialog stays
        /// open behind the warning. A path typed into the bound field is accepted without any check
        /// that it exists.
        /// </summary>
        public void DoImport(object param)
        {
            if (!String.IsNullOrWhiteSpace(Filename))
            {
                this.DialogResult = true;
                this.CloseDialog();
            }
            else
            {
                var windowManager = ServiceManager.GetService<IWindowManagerService>();
                windowManager.ShowWarning(TranslationManager.Instance.Translate("No_file_selected"));
            }
        }
    }
}
