/*
 * Lets the user pick a file, rejects blocked extensions, and imports the file through the file
 * manager service on a background worker while a progress indicator is shown and the buttons are
 * disabled. The worker stores the imported file id and name, the success flag and any exception
 * message in properties. The completion handler then reports success, sets DialogResult and closes
 * the dialog through the window manager. Callers read ImportSuccesfull, ImportedFileId,
 * ImportedFileName and ExceptionMessage after the dialog closes.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class ImportDocumentDialogViewModel : DialogViewModel
    {
        private IWindowManagerService windowManager;
        private string filename;
        /// <summary>
        /// Starts hidden; DoImport shows it and the completion handler hides it again.
        /// </summary>
        private Visibility progressVisibility = Visibility.Hidden;
        private bool buttonsEnabled = true;
        /// <summary>
        /// Entries are lowercase and have no leading dot, matching how IsSafeExtension normalises
        /// the extension before comparing.
        /// </summary>
        private string[] unsafeExtensions = new string[]
        {
            "exe", "dll", "bat", // Executables
            "zip", "arc", "7zip", "pak", "cab", "arj", "iso", "tar", "7z", "jar", "rar", // Archives
            "com", "vbs", "js", "cmd", "reg", "pif", "scr", "application", "msi", "msp", "hta", "cpl", "msc", "vb", "jse", "ws", "wsf", "wsc", "wsh", "ps1", "ps1xml", "ps2", "ps2xml", "psc1", "psc2", "msh", "msh1", "msh2", "mshxml", "msh1xml", "msh2xml", "scf", "lnk", "inf" // Scriptfiles
        };
        
        public ImportDocumentDialogViewModel()
        {
            windowManager = ServiceManager.GetService<IWindowManagerService>();

            BrowseCommand = new DelegateCommand(DoBrowse);
            ImportCommand = new DelegateCommand(DoImport);
        }

        public bool ImportSuccesfull {
            get;
            private set;
        }
        public string ExceptionMessage { get; private set; }

        public ICommand BrowseCommand { get; private set; }
        public ICommand ImportCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string Filename
        {
            get
            {
                return filename;
            }
            set
            {
                if (filename != value)
                {
                    filename = value;
                    RaisePropertyChanged("Filename");
                }
            }
        }
        public string ImportedFileId { get; private set; }
        public string ImportedFileName { get; private set; }


        public Visibility ProgressVisibility {
            get {
                return progressVisibility;
            }
            set {
                if (progressVisibility != value)
                {
                    progressVisibility = value;
                    RaisePropertyChanged("ProgressVisibility");
                }
            }
        }

        public bool ButtonsEnabled {
            get {
                return buttonsEnabled;
            }
            set {
                if (buttonsEnabled != value)
                {
                    buttonsEnabled = value;
                    RaisePropertyChanged("ButtonsEnabled");
                }
            }
        }
        

        public void DoBrowse(object parameter)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.CheckFileExists = true;
            dialog.Filter = "All Files (*.*)|*.*";

            bool? dialogresult = dialog.ShowDialog();

            if (dialogresult == true)
            {
                // Lowercasing makes the check case-insensitive: "Setup.EXE" gives ".exe", which
                // IsSafeExtension trims to "exe" and rejects.
                string ext = Path.GetExtension(dialog.FileName).ToLower();
                if (IsSafeExtension(ext))
                {
                    Filename = dialog.FileName;
                }
                else
                {
                    MessageBox.Show("'" + ext + "' files are not permitted", "Unsafe file");
                }
            }
        }

        /// <summary>
        /// Returns false on the first exact match with a blocked entry; a file without an extension
        /// yields an empty string, which matches nothing and is allowed.
        /// </summary>
        private bool IsSafeExtension(string extension)
        {
            foreach(var unsafextension in unsafeExtensions)
            {
                if (extension.TrimStart('.') == unsafextension) return false;
            }

            return true;
        }

        public void DoImport(object parameter)
        {
            // Reads the backing field, which is set only through Filename, so an unselected or
            // rejected file shows a warning and starts no work.
            if (!string.IsNullOrEmpty(filename))
            {
                ProgressVisibility = Visibility.Visible;
                ButtonsEnabled = false;


                // Runs the import off the UI thread; the completed handler is raised back on the
                // thread that started the worker when that thread has a synchronization context,
                // as a WPF UI thread does.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += ImportWorker_DoWork;
                worker.RunWorkerCompleted += ImportWorker_RunWorkerCompleted;

                worker.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show("No Import file selected.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Catching every exception here means failures reach the completion handler through
        /// ImportSuccesfull and ExceptionMessage rather than through the worker's error argument.
        /// </summary>
        private void ImportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                IFileManagerService fileService = ServiceManager.GetService<IFileManagerService>();

                ImportedFileId = fileService.ImportDocument(filename);
                ImportedFileName = Path.GetFileName(filename);

                ImportSuccesfull = true;
            }
            catch (Exception ex)
            {
                ImportSuccesfull = false;
                ExceptionMessage = ex.Message;
            }
        }

        /// <summary>
        /// On failure the dialog is closed without setting DialogResult, leaving the caller to
        /// inspect ExceptionMessage.
        /// </summary>
        private void ImportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProgressVisibility = Visibility.Hidden;
            if (ImportSuccesfull)
            {
                MessageBox.Show("Document imported succesfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                DialogResult = true;
            }
            windowManager.CloseDialog();
        }

        /// <summary>
        /// Clears the success flag before closing, so a caller sees a cancelled dialog as a failed
        /// import.
        /// </summary>
        public void DoCancel(object parameter)
        {
            ImportSuccesfull = false;
            windowManager.CloseDialog();
        }

    }

}
