/*
 * A tree node for one inspection. It builds three fixed child folders for scans, layouts and
 * documents, and its commands delegate to LocationHelper. Through the event aggregator it locks
 * itself while one of its scans is being reprocessed. After an import into this inspection, it
 * adds the new scans to the scan folder and can open a new layout document. Report generation
 * first saves every open layout on a worker thread, then renders the report from the inspection
 * and its location.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Services;
using ZENRITIX.Framework;
using Inspection = ZENRITIX.Data.EF.Inspection;
using Scan = ZENRITIX.Data.EF.Scan;
using Milabex.WPF.Core;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class InspectionViewModel : TreeViewItemViewModel, IHasProperties
    {
        /// <summary>
        /// The data entity behind this node; Id and Name read it directly, and the Name setter
        /// writes to it.
        /// </summary>
        Inspection inspection;
        InspectionLayoutFolderViewModel inspectionLayoutFolder;
        InspectionScanFolderViewModel inspectionScanFolder;
        InspectionDocumentFolderViewModel inspectionDocumentFolder;

        private ZENRITIX.Core.Services.IWindowManagerService windowManager;
        /// <summary>
        /// Backs IsLockedForReprocessing; only the reprocessing event handlers change it.
        /// </summary>
        private bool isLockedForReprocessing;

        #region Constructors

        public InspectionViewModel(Inspection inspection, LocationViewModel parentLocation) : base(parentLocation, true)
        {
            this.inspection = inspection;

            // The folders are added at once, so the lazy-loading placeholder is removed first;
            // each folder still loads its own content lazily.
            RemoveDummyChild();
            inspectionLayoutFolder = new InspectionLayoutFolderViewModel(this);
            inspectionScanFolder = new InspectionScanFolderViewModel(this);
            inspectionDocumentFolder = new InspectionDocumentFolderViewModel(this);

            // The order of these calls sets the display order: data, layouts, documents.
            Children.Add(inspectionScanFolder);
            Children.Add(inspectionLayoutFolder);
            Children.Add(inspectionDocumentFolder);
            windowManager = ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>();

            SubscribeEvents();
        }

        #endregion

        public bool IsLockedForReprocessing
        {
            get { return isLockedForReprocessing; }
            set { Set(()=>IsLockedForReprocessing, ref isLockedForReprocessing, value); }
        }

        #region Event Subscribers

        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ImportCompletedEvent>().Subscribe(OnImportCompleted);
            ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessingStartedEvent>().Subscribe(OnScanReprocessingStarted);
            ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessingFinishedEvent>().Subscribe(OnScanReprocessingFinished);
        }

        private void UnsubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ImportCompletedEvent>().Unsubscribe(OnImportCompleted);
            ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessingStartedEvent>().Unsubscribe(OnScanReprocessingStarted);
            ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessingFinishedEvent>().Unsubscribe(OnScanReprocessingFinished);
        }

        private void OnScanReprocessingStarted(ScanReprocessingEventArgs obj)
        {
            // These events reach every subscribed inspection node, so only the node whose
            // inspection id matches locks itself.
            if (inspection.Id == obj.Inspection.Id)
                IsLockedForReprocessing = true;
        }

        /// <summary>
        /// Re-enable the standard right click menu
        /// </summary>
        /// <param name="obj"></param>
        private void OnScanReprocessingFinished(ScanEventArgs obj)
        {
            IsLockedForReprocessing = false;
        }

        /// <summary>
        /// After import occurs, refresh the relevant child element
        /// </summary>
        /// <param name="args"></param>
        private void OnImportCompleted(ImportCompletedEventArgs args)
        {
            MouseUtils.SetBusyState();
            if (args.Result.Inspection.Id == inspection.Id)
            {
                // add the new scan to the tree
                if (!inspectionScanFolder.HasDummyChild)
                {
                    List<ScanViewModel> scans = new List<ScanViewModel>();
                    foreach (var scan in args.Result.ImportedScans)
                    {
                        ScanViewModel scanViewModel = new ScanViewModel(scan, inspectionScanFolder);
                        scans.Add(scanViewModel);

                        inspectionScanFolder.ScanViewModelIdLookup.Add(scan.Id, scanViewModel);
                    }

                    // Children is changed only inside Dispatcher.Invoke, which runs the delegate
                    // on the dispatcher's thread and waits for it to finish, whichever thread
                    // raised the event.
                    ServiceManager.GetService<System.Windows.Threading.Dispatcher>().Invoke((() =>
                    {
                        inspectionScanFolder.Children.AddRange(scans);
                    }));
                }

                // Set only when the layout folder was already loaded, because then the new node
                // must be appended by hand. If the folder was still lazy, loading it below lists
                // the new layout with the others.
                bool addLayoutNode = false;
                // create a new layout document
                if (args.Result.Options.CreateNewLayout)
                {
                    LayoutManager manager = new LayoutManager(this.inspection, args.Result.Layout);

                    LayoutHomeViewModel layoutHomeViewModel = new LayoutHomeViewModel(manager, null, false);

                    LayoutViewModel treeItem = null;
                    if (inspectionLayoutFolder.HasDummyChild)
                    {
                        // auto create default layout
                        InspectionLayoutFolder.LazyLoadChildren();
                        inspectionLayoutFolder.IsExpanded = true;

                        // The foreach casts each child to LayoutViewModel, so the layout folder
                        // may hold only layout nodes. The node whose layout id matches the
                        // imported layout becomes the tree item.
                        foreach (LayoutViewModel node in inspectionLayoutFolder.Children)
                        {
                            if (node.Layout.Id == args.Result.Layout.Id)
                            {
                                treeItem = node;
                            }
                        }
                    }
                    else
                    {
                        addLayoutNode = true;
                        // add a new layout node to the tree
                        treeItem = new LayoutViewModel(args.Result.Layout, inspectionLayoutFolder);
                    }

                    // Both the tree change and opening the document run on the dispatcher thread.
                    // The document is registered with the window manager and then linked to its
                    // node as ViewDocument, which SaveLayouts later reads.
                    ServiceManager.GetService<System.Windows.Threading.Dispatcher>().Invoke((() =>
                    {
                        if (addLayoutNode)
                            inspectionLayoutFolder.Children.Add(treeItem);

                        ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().AddDocument(layoutHomeViewModel);
                        treeItem.ViewDocument = layoutHomeViewModel;
                    }));
                }

            }

        }

        #endregion

        #region NewLayoutCommand

        public ICommand NewLayoutCommand { get; private set; }

        public void DoNewLayout(object parameter)
        {
            LocationHelper.AddLayout(this);
        }

        #endregion

        #region ViewInspectionCommand

        public ICommand ViewInspectionCommand { get; private set; }

        public void DoViewInspection(object parameter)
        {
            LocationHelper.ViewInspection(this);
        }

        #endregion

        #region ImportCommand

        public ICommand ImportCommand { get; private set; }

        public void DoImport(object parameter)
        {
            // This calls the same helper as the scan folder's DoImport, and both pass this
            // inspection node.
            LocationHelper.ImportData(this);
        }

        #endregion

        #region ExportInspectionCommand

        public ICommand ExportInspectionCommand { get; private set; }

        public void DoExportInspection(object parameter)
        {
            LocationHelper.ExportInspection(this);
        }

        #endregion

        #region GenerateReportCommand

        public ICommand GenerateReportCommand { get; private set; }

        public void DoGenerateReport(object parameter)
        {
            GenerateReport();
        }

        /// <summary>
        /// Because this is async void, the caller regains control at the first await, and any
        /// exception thrown after that goes to the synchronization context rather than back to
        /// DoGenerateReport.
        /// </summary>
        private async void  GenerateReport()
        {
            using (var locSvc = new LocationController())
            {
                // The location is read before saving starts, and the controller stays open until
                // the report has been generated.
                var asset = locSvc.GetLocation(inspection.LocationId);
                ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ShowWaitMessage("Saving layouts", false, false, true);
                // The layout folder's children are loaded so that SaveLayouts sees every layout
                // node.
                inspectionLayoutFolder.LazyLoadChildren();


                // Saving runs on a thread-pool thread while the wait message is shown. The await
                // resumes on the context that started it, where the message is hidden and the
                // report is rendered.
                await System.Threading.Tasks.Task.Run((() =>
                {
                    SaveLayouts();
                }));

                ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().HideWaitMessage();
                DispatcherHelper.DoEvents();

                ZENRITIX.CoreModules.Reporting.NewReportRenderer reportRenderer = new ZENRITIX.CoreModules.Reporting.NewReportRenderer(inspection, asset);
                reportRenderer.GenerateReport();
            }

        }

        /// <summary>
        /// Casts each child to LayoutViewModel and each ViewDocument to LayoutHomeViewModel, and
        /// skips nodes with no open document. GenerateReport calls this on a worker thread.
        /// </summary>
        public void SaveLayouts()
        {
            if (inspectionLayoutFolder.Children != null)
            {
                foreach (LayoutViewModel child in inspectionLayoutFolder.Children)
                {
                    if (child.ViewDocument != null)
                        ((LayoutHomeViewModel)child.ViewDocument).SaveLayout();
                }
            }
        }
        #endregion
        #region RenameInspectionCommand

        public ICommand RenameInspectionCommand { get; private set; }

        public void DoRenameInspection(object parameter)
        {
            LocationHelper.RenameInspection(this);
        }

        #endregion

        #region RemoveInspectionCommand

        public ICommand RemoveInspectionCommand { get; private set; }

        public void DoRemoveInspection(object parameter)
        {
            LocationHelper.RemoveInspection(this);
        }

        #endregion

        /// <summary>
        /// Forces the layout folder's children to load, then tells every layout node to reload its
        /// view. Like SaveLayouts, it assumes every child is a LayoutViewModel.
        /// </summary>
        public void UpdateLayouts()
        {
            inspectionLayoutFolder.LazyLoadChildren();
            if (inspectionLayoutFolder.Children != null)
            {
                foreach (var child in inspectionLayoutFolder.Children)
                {
                    ((LayoutViewModel) child).ReloadView();
                }
            }
        }

        /// <summary>
        /// Loads the layout folder's children first so that no layout is missed, then removes the
        /// scan from every layout node's view.
        /// </summary>
        public void RemoveScanFromLayouts(Scan scan)
        {
            inspectionLayoutFolder.LazyLoadChildren();
            if (inspectionLayoutFolder.Children != null)
            {
                foreach (var child in inspectionLayoutFolder.Children)
                {
                    ((LayoutViewModel) child).RemoveScanFromView(scan);
                }
            }
            
        }

        #region Properties

        public InspectionScanFolderViewModel InspectionScanFolder
        {
            get { return inspectionScanFolder; }
        }

        public InspectionLayoutFolderViewModel InspectionLayoutFolder
        {
            get { return inspectionLayoutFolder; }
        }

        public Inspection Inspection
        {
            get { return inspection; }
        }

        public override int Id
        {
            get { return inspection.Id; }
        }

        public override string Name
        {
            get { return inspection.Name; }
            set
            {
                // Only a real change writes the entity, raises the notification and renames an
                // open document; assigning the same name does nothing.
                if (inspection.Name != value)
                {
                    inspection.Name = value;
                    NotifyPropertyChanged(() => Name);

                    // rename view if necessary
                    if (ViewDocument != null)
                        ViewDocument.Rename(value);
                } 
            }
        }

        public override ObjectType ObjectType
        {
            get { return ObjectType.Inspection; }
        }

        #endregion

        /// <summary>
        /// The children are created in the constructor, so loading here only sets the busy cursor.
        /// </summary>
        protected override void LoadChildren()
        {
            MouseUtils.SetBusyState();
        }

        /// <summary>
        /// Builds a new properties object from the entity on every call.
        /// </summary>
        public object GetProperties()
        {
            return new ZENRITIX.CoreModules.Services.Properties.InspectionProperties(this.inspection);
        }
    }
}
