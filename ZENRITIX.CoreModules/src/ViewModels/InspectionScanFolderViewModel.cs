/*
 * A tree node labelled "Inspection Data" that holds one inspection's scans and keeps a lookup from
 * scan id to view model beside its children. LoadChildren lists the scans through a ScanController
 * and builds a ScanViewModel for each one. It records each view model in the lookup, then adds
 * them all to Children in a single AddRange call. InspectionViewModel adds to the same children
 * and lookup after an import. ExplorerDragHandler lets a drag start only from scans under this
 * folder.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using Milabex.WPF.Core;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class InspectionScanFolderViewModel : TreeViewItemViewModel
    {
        InspectionViewModel inspection;
        /// <summary>
        /// Keyed by scan id. Dictionary.Add throws ArgumentException on a repeated key, so each
        /// scan id can be registered only once.
        /// </summary>
        Dictionary<int, ScanViewModel> scanViewModelIdLookup;

        public InspectionScanFolderViewModel(InspectionViewModel parentInspection) : base(parentInspection, true)
        {
            this.inspection = parentInspection;
            this.scanViewModelIdLookup = new Dictionary<int, ScanViewModel>();
        }

        #region ImportCommand

        public ICommand ImportCommand { get; private set; }

        public void DoImport(object parameter)
        {
            // This passes the parent inspection node, not this folder, to the import helper.
            LocationHelper.ImportData(inspection);
        }

        #endregion

        public Dictionary<int, ScanViewModel> ScanViewModelIdLookup
        {
            get { return scanViewModelIdLookup; }
        }

        public override int Id
        {
            get
            {
                return 0;
            }
        }

        public override ObjectType ObjectType
        {
            get { return ObjectType.InspectionScanFolder; }
        }

        public override string Name
        {
            get { return "Inspection Data";}
        }

        protected override void LoadChildren()
        {
            MouseUtils.SetBusyState();
            using (var scanController = new ScanController())
            {
                var scans = scanController.ListScans(inspection.Inspection);
                List<ScanViewModel> scanViewModels = new List<ScanViewModel>();
                foreach (var scan in scans)
                {
                    var scanViewModel = new ScanViewModel(scan, this);
                    scanViewModels.Add(scanViewModel);

                    scanViewModelIdLookup.Add(scan.Id, scanViewModel);
                }

                Children.AddRange(scanViewModels);
            }


        }


    }
}
