/*
 * Tree node for a scan under an inspection's scan folder. It opens the scan in a single document,
 * routes rename, view and remove actions to LocationHelper, and lazily fetches the owning
 * inspection and location from the database. The open document is tracked in ViewDocument, and the
 * close-event subscription exists only while that document is open. Layer nodes are collected from
 * Children after the lazy load step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core;
using ZENRITIX.Core.Events;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using ZENRITIX.CoreModules.ViewModels.Documents.ScanHome;

namespace ZENRITIX.CoreModules.ViewModels {
    public class ScanViewModel : TreeViewItemViewModel {
        private Scan scan;

        private Inspection inspection;
        private Location location;
        /// <summary>
        /// Filled from Children on the first read of ScanLayers; an empty list is treated as not
        /// yet loaded.
        /// </summary>
        private List<ScanLayerViewModel> scanLayers = new List<ScanLayerViewModel>();

        private IWindowManagerService windowManager;
        private IFileManagerService fileManager;

        /// <summary>
        /// Lazy loading is on, so a placeholder child exists until LazyLoadChildren runs. The
        /// window and file manager services are fetched once here.
        /// </summary>
        public ScanViewModel(Scan scan, InspectionScanFolderViewModel parentLayout) : base(parentLayout, true) {
            this.scan = scan;
            this.windowManager = ServiceManager.GetService<IWindowManagerService>();
            this.fileManager = ServiceManager.GetService<IFileManagerService>();
        }


        #region Document Manipulation

        private void SubscribeEvents()
        {
            IEventAggregator eventService = ServiceManager.GetService<IEventAggregator>();
            eventService.GetEvent<DocumentItemClosedEvent>().Subscribe(OnDocumentItemClosed);
        }

        private void UnsubscribeEvents()
        {
            IEventAggregator eventService = ServiceManager.GetService<IEventAggregator>();
            eventService.GetEvent<DocumentItemClosedEvent>().Unsubscribe(OnDocumentItemClosed);
        }

        /// <summary>
        /// Calling this while the document is open only activates it. Otherwise the wait cursor is
        /// set, and DoEvents pumps the dispatcher so the cursor appears before the document is
        /// built. Subscribing after AddDocument lets the close handler clear ViewDocument, so the
        /// next call creates a fresh document.
        /// </summary>
        public void ShowDocument()
        {
            if (ViewDocument != null)
            {
                ServiceManager.GetService<IWindowManagerService>().ActivateDocument(ViewDocument);
                return;
            }

            ServiceManager.GetService<ILocationExplorerService>().SetCursor(Cursors.Wait);
            Milabex.WPF.Core.DispatcherHelper.DoEvents();

            ViewDocument = new ScanHomeViewModel(Scan);
            ServiceManager.GetService<IWindowManagerService>().AddDocument(ViewDocument);
            SubscribeEvents();

            ServiceManager.GetService<ILocationExplorerService>().SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// Compares by reference, so only closing this node's own document clears it and drops the
        /// subscription; closing any other document is ignored.
        /// </summary>
        private void OnDocumentItemClosed(DocumentItemEventArgs obj) {
            if (obj.ViewModel == ViewDocument) {
                ViewDocument = null;
                UnsubscribeEvents();
            }
        }

        #endregion

        #region Commands

        public ICommand RenameScanCommand { get; private set; }
        public void DoRenameScan(Object parameter)
        {
            LocationHelper.RenameScan(this);
        }

        #endregion

        #region Properties

        public Scan Scan {
            get { return scan; }
        }

        #endregion

        #region Commands

        public ICommand ViewScanCommand { get; private set; }
        public void DoViewScan(Object parameter)
        {
            LocationHelper.ViewScan(this);
        }

        #endregion

        #region DeleteScanCommand

        public ICommand RemoveScanCommand { get; private set; }

        public void DoRemoveScan(Object parameter)
        {
            LocationHelper.RemoveScan(this);
        }



        #endregion

        /// <summary>
        /// Needs an ancestor whose runtime type is exactly InspectionViewModel. Otherwise
        /// FindParentModel returns null and the next line throws.
        /// </summary>
        private void UpdateLayouts()
        {
            InspectionViewModel inspectionModel = (InspectionViewModel)FindParentModel(typeof(InspectionViewModel));
            inspectionModel.UpdateLayouts();
        }

        /// <summary>
        /// Loaded once and cached; a null result is not cached, so the query repeats on the next
        /// read.
        /// </summary>
        public Inspection Inspection {
            get {
                if (inspection == null) {
                    GetInspection();
                }
                return inspection;
            }
        }

        /// <summary>
        /// Reads Inspection first, so the first access can trigger two database queries.
        /// </summary>
        public Location Location {
            get {
                if (location == null) {
                    GetLocation();
                }
                return location;
            }
        }

        public string SourceType {
            get {
                return scan.SourceType;
            }
        }

        private void GetInspection() {
            using (InspectionController controller = new InspectionController()) {
                inspection = controller.GetInspection(scan.InspectionId);
            }
        }

        private void GetLocation() {
            using (LocationController controller = new LocationController()) {
                location = controller.GetLocation(Inspection.LocationId);
            }
        }

        /// <summary>
        /// Forces the lazy load and copies every child into scanLayers. Each child must be a
        /// ScanLayerViewModel, or the cast in the foreach throws.
        /// </summary>
        private void GetLayers() {
            LazyLoadChildren();
            foreach (ScanLayerViewModel nextLayer in this.Children) {
                scanLayers.Add(nextLayer);
            }
        }

        public List<ScanLayerViewModel> ScanLayers {
            get {
                // If loading yields no layers the count stays at zero, so every read runs
                // GetLayers again.
                if (scanLayers.Count == 0) {
                    GetLayers();
                }
                return scanLayers;
            }
        }

        public override int Id {
            get { return scan.Id; }
        }

        public override ObjectType ObjectType {
            get { return ObjectType.Scan; }
        }

        public override string Name {
            get { return scan.Name; }
            // Updates the entity name and raises the notification, then renames the open document
            // if there is one.
            set {
                if (scan.Name != value) {
                    scan.Name = value;
                    NotifyPropertyChanged(() => Name);
                    if (ViewDocument != null) {
                        ViewDocument.Rename(value);
                    }
                }
            }
        }

        /// <summary>
        /// Adds no children; for this node LazyLoadChildren only removes the placeholder.
        /// </summary>
        protected override void LoadChildren()
        {

        }
    }
}
