/*
 * A tree node labelled "Documents" that holds one inspection's documents and uses the parent
 * inspection's id as its own. Its children load lazily through LoadChildren. That method opens one
 * DocumentController and adds a node for each document folder first, then a node for each document
 * of the inspection. Folders therefore come before loose documents in Children.
 */
using System.Windows.Input;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class InspectionDocumentFolderViewModel : TreeViewItemViewModel
    {
        InspectionViewModel inspection;

        public InspectionDocumentFolderViewModel(InspectionViewModel parentInspection) : base(parentInspection, true)
        {
            this.inspection = parentInspection;     
        }

        #region ImportDocumentCommand

        public ICommand ImportDocumentCommand { get; private set; }

        private void DoImportDocument(object param)
        {
            LocationHelper.ImportDocument(this);
        }

        #endregion

        #region NewFolderCommand

        public ICommand NewFolderCommand { get; private set; }

        private void DoNewFolder(object param)
        {
            LocationHelper.AddDocumentFolder(this);
        }

        #endregion

        public override ObjectType ObjectType
        {
            get { return ObjectType.DocumentFolder; }
        }

        public override string Name => "Documents";

        public override int Id
        {
            // The layout and scan folders return 0 as their id, but this folder returns its
            // inspection's id.
            get { return inspection.Inspection.Id; }
        }

        protected override void LoadChildren()
        {
            MouseUtils.SetBusyState();
            // The controller is disposed once both lists have been read. The child view models are
            // built from the entities it returned.
            using (var documentController = new DocumentController())
            {
                var docfolders = documentController.ListFolders(inspection.Inspection);
                foreach (DocumentFolder docfolder in docfolders)
                {
                    Children.Add(new DocumentFolderViewModel(this, docfolder));
                }
                var docs = documentController.ListDocumentsForInspection(inspection.Inspection);
                foreach (ManagedDocument doc in docs)
                {
                    Children.Add(new DocumentViewModel(this, doc));
                }
            }

        }
    }
}
