/*
 * A dialog that lets the user choose a destination path and then copies one stored document there
 * through the file manager service. Browse fills in Filename, and Export copies the file by the
 * document's FileId to that path, turning any failure into a warning. The dialog closes after an
 * export attempt whether the copy succeeded or failed.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.WPF.Commands;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Documents.Dialogs
{
    public class ExportDocumentDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// This is captured once in the constructor and is used only to close the dialog at the end
        /// of DoExport.
        /// </summary>
        private IWindowManagerService windowManager;
        private ManagedDocument document;
        public ManagedDocument Document
        {
            get { return document; }
            set { Set(() => this.Document, ref document, value); }
        }

        private string filename;
        public string Filename
        {
            get { return filename; }
            set { Set(() => this.Filename, ref filename, value); }
        }

        private string exceptionMessage;
        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set { Set(() => this.ExceptionMessage, ref exceptionMessage, value); }
        }

        public ExportDocumentDialogViewModel()
            : base()
        {
            this.windowManager = ServiceManager.GetService<IWindowManagerService>();
        }

        public ICommand BrowseCommand { get; private set; }
        /// <summary>
        /// The save dialog starts with the document's name as the file name. Filename changes only
        /// when the user confirms, so cancelling keeps any earlier choice. Document must be set
        /// before this runs, because its Name is read.
        /// </summary>
        public void DoBrowse(object parameter)
        {

            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "All Files (*.*)|*.*";
            dialog.FileName = Document.Name;
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                this.Filename = dialog.FileName;
            }

        }

        public ICommand ExportCommand { get; private set; }
        /// <summary>
        /// The copy is addressed by FileId, not by name. Because CloseDialog sits after the
        /// try/catch, the dialog closes both after a successful copy and after the warning has been
        /// shown.
        /// </summary>
        public void DoExport(object parameter)
        {

            try
            {
                var fileManager = ServiceManager.GetService<IFileManagerService>();
                fileManager.CopyDocumentToPath(this.Document.FileId, this.Filename);
            }
            catch (Exception ex)
            {
                var windowManager = ServiceManager.GetService<IWindowManagerService>();
                windowManager.ShowWarning(@"Unable to export document : " + ex.Message);
            }

            windowManager.CloseDialog();

        }


    }
}
