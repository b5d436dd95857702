/*
 * Opens a stored document in another program. A shared instance is created on first access, and
 * OpenDocument asks the file manager service for a temporary copy of the document. It then starts
 * that file, and any exception is shown through the window manager service.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using Milabex.WPF.Services;
using System;

namespace ZENRITIX.CoreModules.Documents
{
    public class DocumentManager
    {
        private static DocumentManager _documentManager = null;
        public static DocumentManager Instance
        {
            get
            {
                if (_documentManager == null)
                {
                    _documentManager = new DocumentManager();
                }
                return _documentManager;
            }
        }

        public void OpenDocument(ManagedDocument document)
        {
            try
            {
                string sourceFileName = ServiceManager.GetService<IFileManagerService>().CopyDocumentToTemp(document.FileId, document.Name);
                // With a file path, Process.Start goes through the shell, so the file opens in the
                // application registered for its extension.
                System.Diagnostics.Process.Start(sourceFileName);
            }
            catch(Exception ex)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
            }            
        }
    }
}
