/*
 * Collects an export target file and whether A-scans are included. Browse fills Filename from a
 * WPF save dialog limited to .cmx files, and Export closes with a positive result only when a
 * filename is present, otherwise it warns and stays open.
 */
using ZENRITIX.Core.ViewModels;
using Microsoft.Win32;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.Windows.Input;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class ExportInspectionDialogViewModel : DialogViewModel
    {
        private string filename;
        public string Filename
        {
            get
            {
                return filename;
            }
            set
            {
                Set(() => Filename, ref filename, value);
            }
        }
        /// <summary>
        /// A-scans are included unless the user clears this option.
        /// </summary>
        private bool includeAScans = true;
        public bool IncludeAScans
        {
            get
            {
                return includeAScans;
            }
            set
            {
                Set(() => IncludeAScans, ref includeAScans, value);
            }
        }


        public ExportInspectionDialogViewModel()
        {           
        }
        public ICommand BrowseCommand { get; private set; }
        public void DoBrowse(object param)
        {
            // AddExtension appends .cmx when the user omits it. CheckFileExists is false so new
            // names are allowed, and OverwritePrompt asks before an existing file is chosen.
            SaveFileDialog dialog = new SaveFileDialog() {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                OverwritePrompt = true,
                Filter = "All Files (*.cmx)|*.cmx"
            };
            bool? result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; only true counts, so cancelling leaves Filename
            // unchanged.
            if(result.HasValue && result.Value)
            {
                Filename = dialog.FileName;
            }
        }



        public ICommand ExportCommand { get; private set; }
        public void DoExport(object param)
        {
            // A blank or whitespace-only filename fails, leaving DialogResult unset and the dialog
            // open.
            if(!string.IsNullOrWhiteSpace(Filename))
            {
                DialogResult = true;
                CloseDialog();
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_file_selected"));
            }
        }
    }
}
