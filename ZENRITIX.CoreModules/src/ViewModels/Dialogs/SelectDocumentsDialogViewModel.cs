/*
 * Lists the documents of an inspection and its subfolders that Windows can print, and lets the
 * user tick which ones to print. The constructor fills PrintableDocuments once. DoOk copies the
 * ticked documents into SelectedDocuments before closing the dialog with a true result through the
 * window manager service.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class SelectDocumentsDialogViewModel : DialogViewModel
    {
        private Inspection inspection;
        private object owner;

        public ObservableCollection<ManagedDocumentWrapper> PrintableDocuments { get; private set; } = 
            new ObservableCollection<ManagedDocumentWrapper>();

        public IList<ManagedDocument> SelectedDocuments { get; private set; } =
            new List<ManagedDocument>();

        /// <summary>
        /// Pairs a document with a checkbox state; IsSelected starts true, so every listed document
        /// is ticked until the user clears it.
        /// </summary>
        public class ManagedDocumentWrapper
        {
            public ManagedDocument ManagedDocument { get; private set; }
            public bool IsSelected { get; set; } = true;

            public ManagedDocumentWrapper(ManagedDocument managedDocument)
            {
                this.ManagedDocument = managedDocument;
            }

            public string Name
            {
                get
                {
                    return ManagedDocument.Name;
                }
            }
        }

        public SelectDocumentsDialogViewModel(Inspection inspection)
        {
            this.inspection = inspection;
            GetPrintableDocuments();
        }
        
        private void GetPrintableDocuments() {
            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
            using(DocumentController controller = new DocumentController())
            {
                foreach(var doc in controller.ListDocumentsForInspectionAndSubFolders(inspection))
                {
                    // Each document is copied to a temporary file so the shell can report which
                    // verbs are registered for its type; a document is kept only when those
                    // include Printto, compared case-insensitively.
                    ProcessStartInfo info = new ProcessStartInfo(fileManager.CopyDocumentToTemp(doc.FileId, doc.Name));
                    if (info != null && info.Verbs.Contains("Printto", StringComparer.OrdinalIgnoreCase))
                    {
                        this.PrintableDocuments.Add(new ManagedDocumentWrapper(doc));
                    }

                    // The temporary copy is removed whichever way the check went.
                    fileManager.RemoveTempDocument(doc.FileId);
                }

            }
        }

        public ICommand OkCommand { get; private set; }

        public void DoOk(object param)
        {
            // Adds documents in list order, skipping any the user unticked.
            foreach(var wrapper in PrintableDocuments)
            {
                if (wrapper.IsSelected)
                {
                    SelectedDocuments.Add(wrapper.ManagedDocument);
                }
            }

            ServiceManager.GetService<IWindowManagerService>().CloseDialog(true);
        }
    }
}
