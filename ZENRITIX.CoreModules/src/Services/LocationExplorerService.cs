/*
 * Connects the location explorer tree to the rest of the application. CreateWindow loads the root
 * location through a LocationController and builds the tree view model. Event handlers then keep
 * the tree's selection in step with layout views selected elsewhere. Each lookup walks the tree
 * depth first, starting from the children of each top-level entry in Companies, and returns the
 * first node that matches. Every member uses the view model field, so CreateWindow has to run
 * before events arrive or before the public methods are called.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using NLog;
using Milabex.WPF.Services;
using Milabex.WPF.ViewModels;
using System;
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.ViewModels;


namespace ZENRITIX.CoreModules.Services
{
    public class LocationExplorerService : Service, ILocationExplorerService
    {
        private LocationExplorerViewModel locationExplorerViewModel;
        private Logger logger = LogManager.GetLogger( "LocationExplorerService" );
        /// <summary>
        /// Set to true while ShowSelection changes the tree's selection, and set back to false
        /// after.
        /// </summary>
        private bool disableEvents;

        public LocationExplorerService( )
        {
            SubscribeEvents();
        }

        #region Event Handlers

        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();

            eventAggregator.GetEvent<SelectionCreatedEvent>().Subscribe( OnSelectionCreated );
            eventAggregator.GetEvent<LayoutViewSelectedEvent>().Subscribe( OnLayoutViewSelected );
        }

        /// <summary>
        /// The tree selection is cleared first, then only the node found for the view is selected.
        /// If the view is null or no node matches, the tree is left cleared.
        /// </summary>
        private void OnLayoutViewSelected(LayoutViewEventArgs args)
        {
            locationExplorerViewModel.ClearSelection();

            var treeNode = FindNodeWithView( args.View );

            if ( treeNode != null )
                treeNode.IsSelected = true;            
        }

        private void OnSelectionCreated(SelectionEventArgs args)
        {
        }

        #endregion

        #region Implementation

        /// <summary>
        /// An empty selection returns at once, without clearing the tree. Otherwise the tree is
        /// cleared, and the node for each ScanLayoutInfo item is selected; items of other kinds are
        /// skipped. multiSelect is true whenever the selection has at least one item, so SelectScan
        /// always takes its IsMultiSelected branch from here.
        /// </summary>
        private void ShowSelection( Selection selection )
        {
            if ( selection.Count == 0 )
                return;

            disableEvents = true;
            locationExplorerViewModel.ClearSelection();

            if ( selection.Count > 0 )
            {
                bool multiSelect = selection.Count > 0;

                foreach ( ISelectable item in selection)
                {
                    if ( item is ScanLayoutInfo )
                    {
                        SelectScan( item as ScanLayoutInfo, multiSelect);
                    }
                }
            }

            disableEvents = false;
        }

        /// <summary>
        /// Marks the node found for the scan and records it in SelectedItems. The Contains check
        /// means a scan listed twice is added only once. A scan with no node in the tree is
        /// ignored.
        /// </summary>
        private void SelectScan( ScanLayoutInfo scan, bool multiSelect )
        {
            TreeViewItemViewModel node = FindNodeWithScan( scan );

            if ( node != null )
            {
                if ( multiSelect == true )
                    node.IsMultiSelected = true;
                else
                    node.IsSelected = true;

                //If the item is not already included then add it to the collection
                if ( locationExplorerViewModel.SelectedItems.Contains(node) == false )
                    locationExplorerViewModel.SelectedItems.Add( node );
            }
        }

        /// <summary>
        /// The top-level entries are never tested themselves; only their descendants are searched,
        /// through the recursive overload.
        /// </summary>
        private TreeViewItemViewModel FindNodeWithScan( ScanLayoutInfo scan )
        {
            foreach ( var item in locationExplorerViewModel.Companies )
            {
                if ( item.Children != null )
                {
                    foreach ( var child in item.Children )
                    {
                        var result = FindNodeWithScan( child, scan );
                        if ( result != null )
                            return result;
                    }
                }
            }
            return null;
        }

        private TreeViewItemViewModel FindNodeWithView( Data.EF.View view )
        {
            foreach ( var item in locationExplorerViewModel.Companies )
            {
                if ( item.Children != null )
                {
                    foreach ( var child in item.Children )
                    {
                        var result = FindNodeWithView( child, view );
                        if ( result != null )
                            return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches in pre-order: a ScanViewModel matches when its Scan.Id equals the layout info's
        /// ScanId. The first match in child order wins.
        /// </summary>
        private TreeViewItemViewModel FindNodeWithScan( TreeViewItemViewModel node, ScanLayoutInfo scan )
        {
            if ( node is ScanViewModel && ( node as ScanViewModel ).Scan.Id == scan.ScanId )
                return node;

            if ( node.Children != null )
            {
                foreach ( var child in node.Children )
                {
                    var result = FindNodeWithScan( child, scan );
                    if ( result != null )
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A null view gives null at once. Otherwise a ViewViewModel matches on View.Id, and then
        /// the children are searched in order.
        /// </summary>
        private TreeViewItemViewModel FindNodeWithView( TreeViewItemViewModel node, Data.EF.View view )
        {
            if ( view != null )
            {
                if ( node is ViewViewModel && ( node as ViewViewModel ).View.Id == view.Id )
                    return node;

                if ( node.Children != null )
                {
                    foreach ( var child in node.Children )
                    {
                        var result = FindNodeWithView( child, view );
                        if ( result != null )
                            return result;
                    }
                }
            }
            return null;
        }

        private TreeViewItemViewModel FindNodeWithViewDocument( DocumentItemViewModel viewModel )
        {
            foreach ( var item in locationExplorerViewModel.Companies )
            {
                if ( item.Children != null )
                {
                    foreach ( var child in item.Children )
                    {
                        var result = FindNodeWithViewDocument( child, viewModel );
                        if ( result != null )
                            return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same depth-first search as the other lookups. A node matches when its
        /// ViewDocument compares equal, using ==, to the given document view model.
        /// </summary>
        private TreeViewItemViewModel FindNodeWithViewDocument( TreeViewItemViewModel node, DocumentItemViewModel viewModel )
        {
            if ( node.ViewDocument == viewModel )
                return node;

            if ( node.Children != null )
            {
                foreach ( var child in node.Children )
                {
                    var result = FindNodeWithViewDocument( child, viewModel );
                    if ( result != null )
                        return result;
                }
            }
            return null;
        }

        #endregion

        #region ILocationExplorerService

        public void SetCursor( Cursor cursor)
        {
            locationExplorerViewModel.ActiveCursor = cursor;
        }

        /// <summary>
        /// The LocationController is disposed when the using block ends, after the root location
        /// has been wrapped in a LocationViewModel and the tool has been registered. A second call
        /// replaces the view model field.
        /// </summary>
        internal void CreateWindow()
        {
            using ( LocationController locationController = new LocationController() )
            {
                Location root = locationController.GetRootLocation();
                locationExplorerViewModel = new LocationExplorerViewModel(new LocationViewModel( root, null, true) );
                ServiceManager.GetService<IWindowManagerService>().AddTool( locationExplorerViewModel, true );
            }
        }

        /// <summary>
        /// Forwards both ids to the view model, which does its own lookup, unlike the private
        /// SelectScan that walks the tree in this service.
        /// </summary>
        public void SelectScan(int inspectionId, int scanId)
        {
            locationExplorerViewModel.SelectScan(inspectionId, scanId);
        }

        public void ClearSelection()
        {
            locationExplorerViewModel.ClearSelection();
        }

        #endregion
    }
}
