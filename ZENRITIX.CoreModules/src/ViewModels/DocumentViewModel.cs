/*
 * Wraps a ManagedDocument as a tree node and offers remove, open and export actions on it. Removal
 * asks for confirmation, deletes the document through DocumentController and then detaches the
 * node from its parent's Children. Opening is handed to DocumentManager.Instance. Export runs a
 * modal dialog view model and then reports any ExceptionMessage that view model recorded.
 */
using System.Windows;
using System.Windows.Input;
using ZENRITIX.CoreModules.Documents;
using ZENRITIX.CoreModules.ViewModels.Documents;
using ZENRITIX.CoreModules.ViewModels.Documents.Dialogs;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using Milabex.WPF.Localization;
using ZENRITIX.CoreModules.Controls.Dialogs;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class DocumentViewModel : TreeViewItemViewModel
    {
        public ManagedDocument Document { get; private set; }

        public DocumentViewModel(TreeViewItemViewModel parent, ManagedDocument document) : base(parent, true)
        {
            Document = document;
        }

        public ICommand RemoveDocumentCommand { get; private set; }

        /// <summary>
        /// The document is deleted in the database before the node leaves the tree, so if
        /// RemoveDocument throws, the node stays visible. Declining the confirmation changes
        /// nothing.
        /// </summary>
        public void DoRemoveDocument(object param)
        {
            var windowManager = ServiceManager.GetService<IWindowManagerService>();
            if (windowManager.Confirm("This action cannot be undone. Are you sure you want to remove this document?"))
            {
                using (var controller = new DocumentController())
                {
                    controller.RemoveDocument(Document);
                }

                // Requires Parent to be set. Removing itself from the parent's collection updates
                // the tree without reloading the folder.
                Parent.Children.Remove(this);
            }
        }

        public ICommand OpenDocumentCommand { get; private set; }

        private void DoOpenDocument(object param)
        {
            DocumentManager.Instance.OpenDocument(Document);
        }

        public ICommand ExportDocumentCommand { get; private set; }

        private void DoExportDocument(object param)
        {   
            var windowManager = ServiceManager.GetService<IWindowManagerService>();
            var viewModel = new ExportDocumentDialogViewModel();
            viewModel.Document = Document;

            // The dialog view model reports failure through ExceptionMessage rather than by
            // throwing, so the check below runs after ShowDialog returns. A non-empty message is
            // shown as a warning box.
            windowManager.ShowDialog(TranslationManager.Instance.Translate("Export_Document"), "Views/Images/Toolbar/export.png", viewModel);
            if (!string.IsNullOrEmpty(viewModel.ExceptionMessage))
            {
                MessageBox.Show("Export failed.\r\n" + viewModel.ExceptionMessage, "Export Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public override ObjectType ObjectType
        {
            get { return ZENRITIX.Data.Model.ObjectType.Document; }
        }

        public override string Name
        {
            get { return Document.Name; }
        }

        /// <summary>
        /// Always 0 for documents, unlike folder nodes, which return the folder entity's Id.
        /// </summary>
        public override int Id
        {
            get { return 0; }
        }
    }
}
