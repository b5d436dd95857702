/*
 * Collects a source file path and notes for a new attachment. The browse command opens a Windows
 * Forms file picker and rejects files whose extension is on a small block list, warning the user;
 * any other choice is stored in SourcePath. The add command closes the dialog with a positive
 * DialogResult, so the caller reads SourcePath and Notes afterwards.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class AddAttachmentDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Entries include the leading dot and are lowercase, because they are compared against
        /// Path.GetExtension output after ToLower.
        /// </summary>
        private string[] unsafeExtensions = { ".dll", ".exe" };
        private string sourcePath;
        public string SourcePath
        {
            get
            {
                return sourcePath;
            }
            set
            {
                Set(() => SourcePath, ref sourcePath, value);
            }
        }

        public string notes;
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                Set(() => Notes, ref notes, value);
            }
        }

        public ICommand AddAttachmentCommand { get; set; }
        public void DoAddAttachment(object param)
        {
            DialogResult = true;
            CloseDialog();
        }

        public ICommand BrowseSourceCommand { get; set; }
        public void DoBrowseSource(object param)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Lowercasing means "report.EXE" gives ".exe" and is rejected; a file with no
                // extension gives an empty string and is accepted.
                string extension = Path.GetExtension(dialog.FileName).ToLower();
                if(IsUnsafeExtension(extension))
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning("Unsafe file '" + extension + "' files are not permitted");
                    // A rejected choice returns before the assignment, so SourcePath keeps its
                    // previous value.
                    return;
                }
                SourcePath = dialog.FileName;               
            }
        }

        /// <summary>
        /// Exact string match against each listed entry, so ".dll" matches but ".dll2" does not.
        /// </summary>
        private bool IsUnsafeExtension(string extension)
        {
            foreach(string ext in unsafeExtensions)
            {
                if(extension == ext)
                {
                    return true;
                }
            }
            return false;
        }

        public AddAttachmentDialogViewModel()
        {

        }
    }
}
