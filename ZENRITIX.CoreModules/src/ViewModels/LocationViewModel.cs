/*
 * Tree node wrapping a Location record. It lazily loads child locations and, for assembly and
 * component types, their inspections, and hands user actions to LocationHelper. At construction it
 * subscribes to the event aggregator for two things: imported inspections appear under the
 * matching node, and reprocessing of a scan locks every location on that inspection's ancestor
 * path until a reprocessing-finished event arrives. Name changes are written straight onto the
 * wrapped entity and forwarded to an open document. Properties are exposed only for assembly and
 * component locations.
 */
using System;
using ZENRITIX.Data.EF;
using System.Windows.Input;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Properties;
using ObjectType = ZENRITIX.Data.Model.ObjectType;


namespace ZENRITIX.CoreModules.ViewModels
{
    public class LocationViewModel : TreeViewItemViewModel, IHasProperties
    {
        private Location location;
        private IWindowManagerService windowManager;
        /// <summary>
        /// When false, LoadChildren skips inspections, and the flag is passed to every child
        /// location it builds, so a whole subtree either shows inspections or does not.
        /// </summary>
        private bool loadInspections;

        /// <summary>
        /// Backs IsLockedForReprocessing; the reprocessing-started handler sets it and the
        /// reprocessing-finished handler clears it.
        /// </summary>
        private bool isLockedForReprocessing;


        /// <summary>
        /// Passes true for lazy loading, so the node starts with the placeholder child and queries
        /// the database only on first expand. Subscriptions are made here, so every node listens
        /// from the moment it is created.
        /// </summary>
        public LocationViewModel(Location location, LocationViewModel parentLocation, bool loadInspections = true) : base(parentLocation, true) {
            this.location = location;
            this.loadInspections = loadInspections;
            this.windowManager = ServiceManager.GetService<IWindowManagerService>();

            SubscribeEvents();
        }



        private void SubscribeEvents()
        {
            // Get the reference to the event service
            IEventAggregator eventService = ServiceManager.GetService<IEventAggregator>();
            // Only assembly and component nodes listen for imports, the same types for which
            // LoadChildren lists inspections.
            if (CanHaveInspections((ObjectType)location.Type)) {
                eventService.GetEvent<ImportInspectionCompletedEvent>().Subscribe(OnImportInspectionCompleted);
            }
            // Reprocessing events are subscribed for every location type, because any ancestor of
            // an inspection can be locked.
            eventService.GetEvent<ScanReprocessingStartedEvent>().Subscribe(OnScanReprocessingStarted);
            eventService.GetEvent<ScanReprocessingFinishedEvent>().Subscribe(OnScanReprocessingFinished);
        }

        private bool CanHaveInspections(ObjectType locationType) {
            if (locationType == ObjectType.Assembly || locationType == ObjectType.Component) {
                return true;
            }
            return false;
        }

        private void OnScanReprocessingStarted(ScanReprocessingEventArgs obj) {
            if (LocationIsParentOf(obj.Inspection)) {
                IsLockedForReprocessing = true;
            }
        }

        /// <summary>
        /// Walks up from the inspection's location through ParentId links, one GetLocation query
        /// per step, and returns true when this node's id is met. The inspection's own location
        /// counts as a match. Example: an inspection sits at location 7, with the chain 7 -&gt; 3
        /// -&gt; 1 and location 1 having no parent. Node 3 checks 7, loads it, moves to 3 and
        /// matches. Node 5 checks 7, 3 and 1, then returns false because 1 has no ParentId. An id
        /// of 0 ends the loop as if there were no parent.
        /// </summary>
        private bool LocationIsParentOf(Inspection inspection) {
            using (LocationController controller = new LocationController()) {
                int parentLocationId = inspection.LocationId;
                while (parentLocationId != 0) {
                    if (Location.Id == parentLocationId) {
                        return true;
                    }
                    Location parent = controller.GetLocation(parentLocationId);
                    if (parent.ParentId.HasValue) {
                        parentLocationId = parent.ParentId.Value;
                    } else {
                        parentLocationId = 0;
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the lock without checking which inspection finished, so any finished event
        /// unlocks every location.
        /// </summary>
        private void OnScanReprocessingFinished(ScanEventArgs obj) {
            IsLockedForReprocessing = false;
        }

        public bool IsLockedForReprocessing {
            get { return this.isLockedForReprocessing; }
            set {
                this.Set(() => IsLockedForReprocessing, ref this.isLockedForReprocessing, value);
            }
        }

        /// <summary>
        /// Reacts only when the imported inspection belongs to exactly this location. If children
        /// were never loaded, the placeholder is dropped and the whole list is read from the
        /// database instead of appending. Otherwise only the new node is added at the end.
        /// </summary>
        private void OnImportInspectionCompleted(ImportInspectionCompletedEventArgs args) {
            if (args.Inspection.LocationId == location.Id) {
                InspectionViewModel revisionNode = new InspectionViewModel(args.Inspection, this);
                if (HasDummyChild) {
                    RemoveDummyChild();
                    LoadChildren();
                } else {
                    Children.Add(revisionNode);
                }
            }
        }


        #region Commands

        /// <summary>
        /// The rename commands for assets, plants, folders and companies all lead to the same
        /// LocationHelper.RenameLocation call; only the command name differs.
        /// </summary>
        public ICommand RenameAssetCommand { get; private set; }

        public void DoRenameAsset(Object parameter)
        {
            DoRenameLocation(parameter);
        }

        public ICommand RenamePlantCommand { get; private set; }

        public void DoRenamePlant(Object parameter)
        {
            DoRenameLocation(parameter);
        }


        public ICommand RenameFolderCommand { get; private set; }

        public void DoRenameFolder(Object parameter)
        {
            DoRenameLocation(parameter);
        }

        public ICommand RenameCompanyCommand { get; private set; }

        public void DoRenameCompany(Object parameter)
        {
            DoRenameLocation(parameter);
        }

        public ICommand NewInspectionCommand { get; private set; }

        public void DoNewInspection(Object parameter)
        {
            // The helper receives this node, so new inspections, folders, equipment, components
            // and plants are created under it.
            LocationHelper.AddInspection(this);
        }

        public ICommand NewFolderCommand { get; private set; }

        public void DoNewFolder(Object parameter)
        {
            LocationHelper.AddFolder(this);
        }

        public ICommand NewEquipmentCommand { get; private set; }

        public void DoNewEquipment(Object parameter)
        {
            LocationHelper.AddAsset(this);
        }

        public ICommand NewComponentCommand { get; private set; }

        public void DoNewComponent(Object parameter)
        {
            LocationHelper.AddComponent(this);
        }
        public ICommand NewPlantCommand { get; private set; }

        public void DoNewPlant(Object parameter)
        {
            LocationHelper.AddPlant(this);
        }
        #endregion

        public ICommand ViewLocationCommand { get; private set; }

        public void DoViewLocation(Object parameter)
        {
        }

        public ICommand ImportInspectionCommand { get; private set; }

        public void DoImportInspection(Object parameter)
        {
            LocationHelper.ImportInspection(this);
        }


        public void DoRenameLocation(object parameter)
        {
            LocationHelper.RenameLocation(this);
        }


        public ICommand RemovePlantCommand { get; private set; }
        public void DoRemovePlant(Object parameter)
        {
            LocationHelper.RemovePlant(this);
        }


        public ICommand RemoveFolderCommand { get; private set; }

        public void DoRemoveFolder(Object parameter)
        {
            LocationHelper.RemoveFolder(this);
        }

        public ICommand RemoveAssetCommand { get; private set; }

        public void DoRemoveAsset(Object parameter)
        {
            LocationHelper.RemoveAsset(this);
        }

        public override int Id {
            get { return location.Id; }
        }

        /// <summary>
        /// Writes straight onto the entity without saving. An open document is renamed before the
        /// change notification is raised.
        /// </summary>
        public override string Name {
            get { return location.Name; }
            set {
                if (location.Name != value) {
                    location.Name = value;
                    if (ViewDocument != null) {
                        ViewDocument.Rename(value);
                    }
                    NotifyPropertyChanged(() => Name);
                }
            }
        }

        public Location Location {
            get { return location; }
        }

        public override ObjectType ObjectType
        {
            // Casts the stored integer type; LoadChildren and GetProperties compare the same field
            // against ObjectType values.
            get { return (ObjectType)location.Type; }
        }

        /// <summary>
        /// Shows the busy cursor and adds every child location first. Then, if inspections are
        /// enabled and this is an assembly or component, it appends that location's inspections
        /// after them. It only appends, so it relies on being called after the placeholder is
        /// removed (LazyLoadChildren) or after Children is cleared (ReloadChildren).
        /// </summary>
        protected override void LoadChildren()
        {
            MouseUtils.SetBusyState();
            using (LocationController controller = new LocationController()) {
                foreach (Location childItem in controller.ListChildLocations(this.location)) {
                    Children.Add(new LocationViewModel(childItem, this, this.loadInspections));
                }
            }
            if (loadInspections) {
                if (location.Type == (int)ObjectType.Assembly || location.Type == (int)ObjectType.Component) {
                    // Placing this here instead of the constructor allows us to lazy load
                    // Get the inspections and add them as a children
                    using (InspectionController controller = new InspectionController()) {
                        foreach (Inspection inspection in controller.ListInspections(location)) {
                            Children.Add(new InspectionViewModel(inspection, this));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an AssetProperties wrapper for assembly and component locations and null for
        /// every other type, so callers must handle null.
        /// </summary>
        public object GetProperties()
        {
            switch (location.Type)
            {
                case (int)ObjectType.Assembly:
                case (int)ObjectType.Component: return new AssetProperties(location);
            }
            return null;
        }
    }



}
