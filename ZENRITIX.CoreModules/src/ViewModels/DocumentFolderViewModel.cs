/*
 * Shows one document folder as a tree node whose Children are filled by LoadChildren with
 * sub-folder nodes and then document nodes, both read through a DocumentController. Name and Id
 * come straight from the wrapped DocumentFolder. The folder commands pass this node to
 * LocationHelper, which adds, removes or imports against it.
 */
using System.Windows.Input;
using ZENRITIX.CoreModules.ViewModels.Documents.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class DocumentFolderViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Wrapped entity. Name, Id, the DocumentFolder property and both controller queries read
        /// it, so it must be non-null for the node to work.
        /// </summary>
        private DocumentFolder documentFolder;

        public DocumentFolderViewModel(TreeViewItemViewModel parent, DocumentFolder documentFolder)
            : base(parent, true)
        {
            this.documentFolder = documentFolder;
        }

        public override ObjectType ObjectType
        {
            get { return ZENRITIX.Data.Model.ObjectType.DocumentFolder; }
        }

        public override string Name
        {
            get { return documentFolder.Name; }
        }

        public override int Id
        {
            get { return documentFolder.Id; }
        }

        /// <summary>
        /// Sub-folders are added before documents, so folders come first under this node in the
        /// order the controller returns them. The controller is disposed only after both lists are
        /// read.
        /// </summary>
        protected override void LoadChildren()
        {
            // Signals a busy state before the two database queries run on the calling thread.
            MouseUtils.SetBusyState();

            using (var controller = new DocumentController())
            {
                foreach (var folder in controller.ListFolders(documentFolder))
                {
                    Children.Add(new DocumentFolderViewModel(this, folder));
                }

                foreach (var document in controller.ListDocumentsForFolder(documentFolder))
                {
                    Children.Add(new DocumentViewModel(this, document));
                }
            }
        }

        public ICommand RemoveFolderCommand { get; private set; }
        public void DoRemoveFolder(object param)
        {
            LocationHelper.RemoveDocumentFolder(this);
        }

        public ICommand NewFolderCommand { get; private set; }
        private void DoNewFolder(object param)
        {
            LocationHelper.AddDocumentFolder(this);
        }

        public ICommand ImportDocumentCommand { get; private set; }

        private void DoImportDocument(object param)
        {
            LocationHelper.ImportDocument(this);
        }

        public DocumentFolder DocumentFolder
        {
            get { return documentFolder; }
        }
    }
}
