/*
 * Tree explorer over a single root location. It filters the tree by a text criterion, keeps the
 * multi-selection, and tells the property editor what is selected. Typing into SelectedCriteria
 * walks every node, marks the ones whose names contain the text, and leaves expanded only the
 * ancestors of those matches. Each change to SelectedItems publishes PropertyTargetActivatedEvent
 * with the one selected item or with null. SelectScan can select a scan by inspection id and scan
 * id, and ClearSelection empties the selection. The drag handler shares the SelectedItems
 * collection, so dragging works on the current selection.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Helpers;
using Milabex.Collections;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{

    public class LocationExplorerViewModel :ToolItemViewModel
    {
        private LocationViewModel rootLocation;
        private ExplorerDropHandler explorerDropHandler;
        private ExplorerDragHandler explorerDragHandler;
        private Cursor activeCursor;

        private StatusBarViewModel StatusBar { get; set; }

        public RangeObservableCollection<TreeViewItemViewModel> SelectedItems { get; set; }

        /// <summary>
        /// Holds only the root location passed to the constructor; the tree view binds to this
        /// collection.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> Companies { get; private set; }

        public Cursor ActiveCursor
        {
            get { return activeCursor; }
            set { Set(() => ActiveCursor, ref activeCursor, value); }
        }

        #region Predicate filter members and properties

        private bool isEnabled = true;

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                Set(() => IsEnabled, ref this.isEnabled, value);
            }
        }

        private string selectedCriteria = string.Empty;

        /// <summary>
        /// Repeating the current text is ignored; any new text is raised and then reapplied to the
        /// whole tree, and an empty string clears every match.
        /// </summary>
        public string SelectedCriteria
        {
            get
            {
                return this.selectedCriteria;
            }
            set
            {
                if (value == this.selectedCriteria)
                    return;

                this.selectedCriteria = value;
                this.RaisePropertyChanged("SelectedCriteria");
                this.ApplyFilter();
            }
        }

        private void ApplyFilter()
        {

            foreach (var rootNode in this.Companies)
            {
                MatchNode((TreeViewItemViewModel)rootNode);
            }
        }

        /// <summary>
        /// The match test ignores case by upper-casing both sides and needs non-empty criteria.
        /// Scan folder nodes return at once, so neither they nor their children are matched,
        /// expanded or collapsed. IsMatchedParent is reset before the children are visited, so
        /// flags set by matching descendants survive. With "north" on Root &gt; Site A &gt; North
        /// Pump, North Pump matches and flags Site A and Root. North Pump has no matching
        /// descendant and collapses, while Site A and Root keep the flag and stay expanded.
        /// </summary>
        private void MatchNode(TreeViewItemViewModel node)
        {
            if(node is InspectionScanFolderViewModel)
            {
                return;
            }
            node.IsMatchedParent = false;
            if (this.selectedCriteria.Length > 0 &&  node.Name.ToUpper().Contains(this.selectedCriteria.ToUpper()))
            {
                node.IsMatched = true;

                MatchParentNodes(node);
            }
            else
            {
                node.IsMatched = false;
            }

            // Expanded before its children are visited, and collapsed again afterwards unless a
            // descendant matched.
            if(node.IsExpanded == false)
            {
                node.IsExpanded = true;
            }

            if(node.Children != null)
            {
                foreach (TreeViewItemViewModel child in node.Children)
                {
                    MatchNode(child);
                }
            }

            if(node.IsMatchedParent == false)
            {
                node.IsExpanded = false;
            }
        }

        /// <summary>
        /// Walks the Parent chain up to the root, flagging every ancestor as leading to a match.
        /// </summary>
        private void MatchParentNodes(TreeViewItemViewModel node)
        {
            if (node.Parent != null)
            {
                node = node.Parent;
                node.IsMatchedParent = true;
                MatchParentNodes(node);
            }
        }
        #endregion

        public LocationExplorerViewModel(LocationViewModel rootLocation)
        {
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
            // Created before ConfigureDragDrop because the drag handler is given this collection.
            this.SelectedItems = new RangeObservableCollection<TreeViewItemViewModel>();
            ConfigureDragDrop();

            this.rootLocation = rootLocation;

            this.Companies = new ObservableCollection<TreeViewItemViewModel>();
            this.Companies.Add(this.rootLocation);
            // Attached last, once the tree and selection are set up.
            this.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        /// <summary>
        /// Exactly one selected item that implements IHasProperties is published as the property
        /// target, and none or several publish null to clear it. One selected item without
        /// properties publishes nothing, so the previous target remains.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(SelectedItems.Count == 1)
            {
                var propertyObj = SelectedItems[0] as IHasProperties;
                if (propertyObj != null)
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(propertyObj));
                }
            }
            else
            {
                ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
            }
        }

        private void ConfigureWindow()
        {
            this.Title = TranslationManager.Instance.Translate("Inspection_Explorer");
            this.DefaultDock = Milabex.WPF.Core.DockLocation.Left;
            this.DockGroup = "LEFT_UPPER_TOOLS";
        }

        private void CreateStatusBar()
        {
            this.StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }
        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
        }

        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            if(obj.ViewModel == this)
            {
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }

        private void ConfigureDragDrop()
        {
            this.explorerDropHandler = new ExplorerDropHandler();
            this.explorerDragHandler = new ExplorerDragHandler(this.SelectedItems);
        }

        public ExplorerDropHandler DropHandler
        {
            get
            {
                return this.explorerDropHandler;
            }
        }

        public ExplorerDragHandler DragHandler
        {
            get
            {
                return this.explorerDragHandler;
            }
        }

        /// <summary>
        /// Clears each item's selection flags before emptying the collection, and Clear then
        /// publishes a null property target.
        /// </summary>
        public void ClearSelection()
        {
            foreach (var item in SelectedItems)
            {
                item.IsSelected = false;
                item.IsMultiSelected = false;
            }
            SelectedItems.Clear();
        }

        /// <summary>
        /// Adds to the current selection without clearing it. The scan folder is searched only once
        /// its children are loaded, that is when HasDummyChild is false; otherwise nothing is
        /// selected. Each child is cast to ScanViewModel, so any other child type throws
        /// InvalidCastException, and every match is added, each add raising CollectionChanged.
        /// </summary>
        public void SelectScan(int inspectionId, int scanId)
        {
            var insp = FindInspection(this.rootLocation, inspectionId);
            if(insp != null && insp.InspectionScanFolder.HasDummyChild == false)
            {
                foreach (var item in insp.InspectionScanFolder.Children)
                {
                    var scanTreeItem = (ScanViewModel)item;
                    if (scanTreeItem.Scan.Id == scanId)
                    {
                        scanTreeItem.IsMultiSelected = true;
                        SelectedItems.Add(scanTreeItem);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first, parent before children; it returns the first inspection with the id, or
        /// null when the tree has none. It goes on into the children of inspections that don't
        /// match.
        /// </summary>
        private InspectionViewModel FindInspection(TreeViewItemViewModel item, int inspectionId)
        {
            if(item is InspectionViewModel && (item as InspectionViewModel).Inspection.Id == inspectionId)
            {
                return (InspectionViewModel)item;
            }
            if(item.Children != null && item.Children.Count > 0)
            {
                foreach(TreeViewItemViewModel child in item.Children)
                {
                    var insp = FindInspection(child, inspectionId);
                    if (insp != null)
                        return insp;
                }
                return null;
            }
            return null;
        }
    }
}
