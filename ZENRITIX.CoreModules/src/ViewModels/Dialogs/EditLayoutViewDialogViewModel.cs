/*
 * Lets the user manage the views of a layout, choosing for each view which scan-group layers (data
 * sources) it shows, its composition mode, data range and measurement units. The constructor loads
 * composition modes, data source items, existing views and unit choices, then selects an initial
 * view. The dialog properties and the IsSelected flags on DataSourceItems are a shared editing
 * buffer for whichever view is selected. Switching SelectedView first saves the buffer into the
 * old view in the database, then reloads it from the new one. Apply, window closing and delete all
 * go through the same save-then-select path, and apply and delete publish events so other parts of
 * the layout can refresh.
 */
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.Text;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ZENRITIX.Core.Services;
using Milabex.WPF.Localization;
using Milabex.WPF.IO;
using ZENRITIX.Devices;
using Milabex.Core;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Core.Events;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class EditLayoutViewDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// One entry per scan-group layer in the layout. The IsSelected flags describe only the
        /// currently selected view and are cleared on every view load.
        /// </summary>
        public ObservableCollection<DataSourceItem> DataSourceItems { get; } = new ObservableCollection<DataSourceItem>();
        /// <summary>
        /// Filled once by CreateCompositionModes; the first entry is the fallback when a view's
        /// stored mode is not found and the default for new views.
        /// </summary>
        public ObservableCollection<CompositionMode> CompositionModes { get; } = new ObservableCollection<CompositionMode>();
        /// <summary>
        /// Every MeasurementDataTypeUnits value except Indeterminate, so the user can never pick
        /// Indeterminate as an override.
        /// </summary>
        public ObservableCollection<MeasurementTypeUnitsWrapper> AvailableMeasurementTypes { get; } = new ObservableCollection<MeasurementTypeUnitsWrapper>();
        /// <summary>
        /// The same collection instance is given to UniqueViewNameValidationRule, so views added or
        /// removed here are seen by the name check.
        /// </summary>
        public ObservableCollection<View> AvailableViews { get; } = new ObservableCollection<View>();
        LayoutManager layoutManager;

        #region Properties

        private bool overrideMeasurementType = false;
        /// <summary>
        /// Turning the override on preselects the units stored on the view; turning it off clears
        /// the selection, so the save step computes units from the chosen layers. SelectedView must
        /// be set before this value changes.
        /// </summary>
        public bool OverrideMeasurementType
        {
            get
            {
                return overrideMeasurementType;
            }
            set
            {
                if(Set(() => OverrideMeasurementType, ref overrideMeasurementType, value))
                {
                    if(OverrideMeasurementType)
                    {
                        // FindMeasurementTypeById returns null if the stored id matches no
                        // wrapper, leaving nothing selected.
                        SelectedMeasurementType = FindMeasurementTypeById(SelectedView.MeasurementTypeUnits);
                    }
                    else
                    {
                        SelectedMeasurementType = null;
                    }
                }
            }
        }


        private MeasurementTypeUnitsWrapper selectedMeasurementType;
        public MeasurementTypeUnitsWrapper SelectedMeasurementType
        {
            get
            {
                return selectedMeasurementType;
            }
            set
            {
                Set(() => SelectedMeasurementType, ref selectedMeasurementType, value);
            }
        }

        /// <summary>
        /// The minimum and maximum are only buffered here and are copied onto SelectedView in
        /// SaveViewState.
        /// </summary>
        private double minimumDataPoint;
        public double MinimumDataPoint
        {
            get
            {
                return minimumDataPoint;
            }
            set
            {
                Set(() => MinimumDataPoint, ref minimumDataPoint, value);
            }
        }

        private double maximumDataPoint;
        public double MaximumDataPoint
        {
            get
            {
                return maximumDataPoint;
            }
            set
            {
                Set(() => MaximumDataPoint, ref maximumDataPoint, value);
            }
        }


        /// <summary>
        /// Backing field for AllowCreateDelete, declared apart from its property; it starts true
        /// and SetCreateMode turns it off.
        /// </summary>
        private bool allowCreateDelete = true;
        private View selectedView;        
        /// <summary>
        /// The setter order matters: save the outgoing view, switch the field, then load the
        /// incoming view into the shared buffer.
        /// </summary>
        public View SelectedView
        {
            get
            {
                return selectedView;
            }
            set
            {
                //Save state before we busy up the place with new changes.
                if (SelectedView != null)
                {
                    // This runs while the field still holds the old view, so the current buffer is
                    // written to that view and not to the new one.
                    SaveViewState();
                }

                // A null value leaves the current selection in place, and the load runs only when
                // Set returns true, so reselecting the same view skips the reload.
                if (value != null && Set(() => SelectedView, ref selectedView, value))
                {
                    if (value != null)
                    {
                        // Assigning ViewName writes the same name back onto SelectedView through
                        // the ViewName setter, which only refreshes the binding.
                        ViewName = SelectedView.Name;
                        LoadViewState();               
                    }
                }

                // The validation rule receives the value even when it is null, together with the
                // views it got in LoadAvailableViews.
                UniqueViewNameValidationRule.SelectedView = value;
            }
        }

           
        /// <summary>
        /// Every data source is deselected first, then the view's stored fields are copied into the
        /// dialog properties, and items matching its stored layers are reselected.
        /// </summary>
        private void LoadViewState()
        {
            ClearViewState();
            
            
            SelectedCompositionMode = GetCompositionMode(SelectedView.CompositionMode);
            if(SelectedCompositionMode == null)
            {
                // A stored mode id outside the three known modes falls back to the first entry.
                SelectedCompositionMode = CompositionModes[0];
            }

            // The OverrideMeasurementType setter only acts on a change. If the previous view also
            // had the override on, it does nothing, so the next line loads this view's units
            // explicitly.
            OverrideMeasurementType = SelectedView.OverrideCalculatedUnits;
            SelectedMeasurementType = OverrideMeasurementType ? FindMeasurementTypeById(SelectedView.MeasurementTypeUnits) : null;
            MinimumDataPoint = SelectedView.MinimumDataPoint;
            MaximumDataPoint = SelectedView.MaximumDataPoint;

            // The controller is opened only to list this view's layers. Each one marks its
            // matching data source items as selected.
            using (LayoutController controller = new LayoutController())
            {
                List<ViewLayer> viewLayers = controller.ListViewLayers(SelectedView);
                foreach (ViewLayer viewLayer in viewLayers)
                {
                    LoadViewLayerState(viewLayer);
                }
            }
        }

        /// <summary>
        /// An item matches on both scan group id and gate name against Source. A layer with no
        /// matching item selects nothing, and every matching item is selected.
        /// </summary>
        private void LoadViewLayerState(ViewLayer viewLayer)
        {
            foreach (DataSourceItem item in this.DataSourceItems)
            {
                if (item.ScanGroupId == viewLayer.ScanGroupId &&
                    item.Source == viewLayer.GateName)
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Every selected data source gets a new ViewLayer row each time, even when nothing
        /// changed. Old rows are removed after any gate configurations are moved to the new row.
        /// </summary>
        private void SaveViewState()
        {                      
            //This happens when you delete a view.
            if (SelectedView == null)
            {
                return;
            }
            // The buffered range and mode go onto the view object here and are persisted by
            // UpdateView at the end.
            SelectedView.MinimumDataPoint = MinimumDataPoint;
            SelectedView.MaximumDataPoint = MaximumDataPoint;
            SelectedView.CompositionMode = SelectedCompositionMode.Id;


            using (LayoutController controller = new LayoutController())
            {

                // This collects the layers the view now has, so the units can be derived from them
                // when no override applies.
                List<ViewLayer> newViewLayers = new List<ViewLayer>();
                List<ViewLayer> existingViewLayers = controller.ListViewLayers(SelectedView);
                foreach (DataSourceItem item in this.DataSourceItems)
                {
                    //Check to see if we already have this one in the database,
                    //if we do, we delete it and recreate all the associated gates.
                    ViewLayer oldViewLayer = existingViewLayers.FirstOrDefault(l => l.ScanGroupId == item.ScanGroupId && l.GateName == item.Source);
                    // The new layer is added before the remap because RemapGateConfigurations uses
                    // newViewLayer.Id. The old row is removed only after its gate configurations
                    // point at the new one.
                    if (item.IsSelected)
                    {
                        ViewLayer newViewLayer = new ViewLayer()
                        {
                            GateName = item.Source,
                            ScanGroupId = item.ScanGroupId,
                            ViewId = SelectedView.Id,
                            MeasurementType = item.MeasurementType
                        };
                        controller.AddViewLayer(newViewLayer);
                        newViewLayers.Add(newViewLayer);
                        if (oldViewLayer != null)
                        {
                            RemapGateConfigurations(oldViewLayer, newViewLayer);
                            controller.RemoveViewLayer(oldViewLayer);
                        }
                    }
                    else if (oldViewLayer != null)
                    {
                        // A deselected item with an existing layer is removed without a remap, so
                        // gate configurations tied only to that layer are left pointing at the
                        // removed layer id.
                        controller.RemoveViewLayer(oldViewLayer);
                    }
                }


                // The override is kept only when a unit is actually chosen. If the override is on
                // but nothing is selected, it is saved as off and the units are computed instead.
                if (OverrideMeasurementType && SelectedMeasurementType != null)
                {
                    SelectedView.OverrideCalculatedUnits = true;
                    SelectedView.MeasurementTypeUnits = (int)SelectedMeasurementType.MeasurementTypeUnits;
                }
                else
                {
                    SelectedView.OverrideCalculatedUnits = false;
                    // For example, two selected gates whose measurement types share the same units
                    // store those units; gates with different units, or no layers at all, store
                    // Indeterminate.
                    SelectedView.MeasurementTypeUnits = (int)CalculateMeasurementTypeUnits(newViewLayers);
                }
                // A single UpdateView persists the name, range, composition mode and unit fields
                // set above.
                controller.UpdateView(SelectedView);
            }
          
        }

        /// <summary>
        /// Each gate configuration listed for the old layer is re-pointed to the new layer's id and
        /// saved one at a time.
        /// </summary>
        private void RemapGateConfigurations(ViewLayer oldViewLayer, ViewLayer newViewLayer)
        {
            using (GateConfigurationController gateConfigurationController = new GateConfigurationController())
            {
                gateConfigurationController.ListConfigurations(oldViewLayer).ForEach(gateConfiguration =>
                {
                    gateConfiguration.ViewLayerId = newViewLayer.Id;
                    gateConfigurationController.UpdateGateConfiguration(gateConfiguration);
                });
            }           
        }

        /// <summary>
        /// Loops through and determines whether all the measurement types are the same.
        /// If they are all the the same and not unknown, returns the units for the
        /// measurement type.  Returns unknown
        /// if they are different or if there are no ViewLayers provided.
        /// </summary>
        /// <param name="viewLayers"></param>
        /// <returns></returns>
        public MeasurementDataTypeUnits CalculateMeasurementTypeUnits(List<ViewLayer> viewLayers)
        {
            // With no layers, the method returns Indeterminate directly.
            if (viewLayers.Count > 0)
            {
                // The reference units come from the first layer not named "Image", or from the
                // first layer if every layer is "Image". For example, layers [Image, G1, G2] take
                // their reference from G1.
                MeasurementDataTypeUnits units = MeasurementDataTypeHelper.GetUnitsForMeasurementType((MeasurementDataType)(viewLayers.FirstOrDefault(l => l.GateName != "Image") ?? viewLayers[0]).MeasurementType);
                foreach (ViewLayer viewLayer in viewLayers)
                {
                        // "Image" layers take no part in the comparison, so an image layer with
                        // different units does not make the result Indeterminate.
                        if (viewLayer.GateName != "Image")
                        {
                            MeasurementDataTypeUnits viewUnits = MeasurementDataTypeHelper.GetUnitsForMeasurementType((MeasurementDataType)viewLayer.MeasurementType);
                            if (viewUnits != units)
                            {
                                units = MeasurementDataTypeUnits.Indeterminate;
                            }
                            // Once the result is Indeterminate it cannot change back, so the loop
                            // stops; this also stops at once when the reference units were already
                            // Indeterminate.
                            if (units == MeasurementDataTypeUnits.Indeterminate)
                            {
                                break;
                            }
                        }
                }
                return units;
            }
            else
            {
                return MeasurementDataTypeUnits.Indeterminate;
            }
        }




        /// <summary>
        /// Only the IsSelected flags are reset here. The range, mode and unit fields are
        /// overwritten by LoadViewState right after.
        /// </summary>
        private void ClearViewState()
        {
            foreach (DataSourceItem item in this.DataSourceItems)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Linear search by id; null means the view stores an unknown mode, which LoadViewState
        /// replaces with the first mode.
        /// </summary>
        private CompositionMode GetCompositionMode(int id)
        {
            foreach(CompositionMode mode in CompositionModes)
            {
              if (mode.Id == id)
                {
                    return mode;
                }
            }
            return null;
        }


        private string viewName;
        /// <summary>
        /// The setter renames the in-memory view at once, so the list shows the new name, but it
        /// reaches the database only through UpdateView in SaveViewState. SelectedView must be
        /// non-null when this changes.
        /// </summary>
        public string ViewName
        {
            get
            {
                return viewName;
            }
            set
            {
                if(Set(() => ViewName, ref viewName, value))
                {
                    SelectedView.Name = ViewName;
                }
            }
        }

        private CompositionMode selectedCompositionMode;
        public CompositionMode SelectedCompositionMode
        {
            get
            {
                return selectedCompositionMode;
            }
            set
            {
                Set(() => SelectedCompositionMode, ref selectedCompositionMode, value);
            }
        }
        #endregion

        /// <summary>
        /// The loads run in this order because SetInitialView triggers LoadViewState. That needs
        /// CompositionModes for its fallback, DataSourceItems to select, AvailableViews to pick
        /// from and AvailableMeasurementTypes for unit lookup.
        /// </summary>
        public EditLayoutViewDialogViewModel(LayoutManager layoutManager, View view, bool createDefault)
        {
            this.layoutManager = layoutManager;
            CreateCompositionModes();
            LoadDataSourceItems();
            LoadAvailableViews();
            LoadMeasurementTypes();
            SetInitialView(view, createDefault);
        }

        /// <summary>
        /// Without createDefault, the layout must already have at least one view, because
        /// AvailableViews[0] is read when no specific view is given.
        /// </summary>
        private void SetInitialView(View view, bool createDefault)
        {
            // A default view is created only when the layout has no views; with views present,
            // createDefault has no effect.
            if (AvailableViews.Count == 0 && createDefault)
            {
                CreateView("Default View");
            }
            else if(view == null || view.Id == 0)
            {
                SelectedView = AvailableViews[0];
            }
            else
            {
                // An id not found in this layout yields null, which the SelectedView setter
                // ignores, leaving no view selected.
                SelectedView = FindViewById(view.Id);
            }
        }

        private View FindViewById(int id)
        {
            foreach (View view in AvailableViews)
            {
                if (view.Id == id)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the enum's integer value, since View stores MeasurementTypeUnits as an int.
        /// </summary>
        private MeasurementTypeUnitsWrapper FindMeasurementTypeById(int id)
        {
            foreach (MeasurementTypeUnitsWrapper mType in AvailableMeasurementTypes)
            {
                if(id == (int)mType.MeasurementTypeUnits)
                {
                    return mType;
                }
            }
            return null;
        }

        /// <summary>
        /// Each mode id is the int value of a BlendMode, and that id is what View.CompositionMode
        /// stores.
        /// </summary>
        private void CreateCompositionModes()
        {
            CompositionModes.Add(new CompositionMode((int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum, "Show Minimum Value"));
            CompositionModes.Add(new CompositionMode((int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, "Show Maximum Value"));
            CompositionModes.Add(new CompositionMode((int)ZENRITIX.CoreModules.Graphics.BlendMode.Overlay, "Overlay"));
        }

      

        /// <summary>
        /// Views are appended without clearing first, so calling this a second time lists each view
        /// twice.
        /// </summary>
        public void LoadAvailableViews()
        {
            using (LayoutController controller = new LayoutController())
            {
                List<View> views = controller.ListViews(layoutManager.Layout);
                foreach (View view in views)
                {
                    AvailableViews.Add(view);
                }
            }

            UniqueViewNameValidationRule.Views = AvailableViews;
        }

        /// <summary>
        /// The list is cleared first, so calling this again rebuilds it without duplicates.
        /// </summary>
        public void LoadMeasurementTypes()
        {
            AvailableMeasurementTypes.Clear();
            foreach(MeasurementDataTypeUnits unit in Enum.GetValues(typeof(MeasurementDataTypeUnits)))
            {
                if(unit != MeasurementDataTypeUnits.Indeterminate)
                {
                    AvailableMeasurementTypes.Add(new MeasurementTypeUnitsWrapper(unit));
                }
            }

        }



        /// <summary>
        /// Builds one item per layer of each scan group in the layout. Legacy groups are read from
        /// the scan-group-layers table, and newer groups from the packed LayerNames string.
        /// </summary>
        public void LoadDataSourceItems()
        {
            using (LayoutController controller = new LayoutController())
            {
                List<ScanGroup> scanGroups = controller.ListScanGroups(layoutManager.Layout);

                foreach (ScanGroup sg in scanGroups)
                {
                    //Check for a legacy configuration, where our scan group does not
                    //have associated layer names.  This happens when we import a legacy scan group
                    //onc eit hits the database. As such we will look up layers in the scan group layers table.
                    if (string.IsNullOrWhiteSpace(sg.LayerNames))
                    {
                        // Each stored layer row gives its own layer name and measurement type to
                        // the item.
                        List<ScanGroupLayer> layers = controller.ListScanGroupLayers(sg);
                        foreach (ScanGroupLayer layer in layers)
                        {
                            DataSourceItem dsi = new DataSourceItem()
                            {
                                Device = DeviceNameProvider.GetDeviceName((DeviceType)sg.DeviceId),
                                ScanGroupId = sg.Id,
                                ScanGroupName = sg.Name,
                                Source = layer.LayerName,
                                MeasurementType = layer.MeasurementType,
                                Group = sg.Name
                            };

                            DataSourceItems.Add(dsi);
                        }
                    }
                    else
                    {
                        //First split the layer names by pipe character and then each one
                        //has a colon in it. Split that out and check if there are two items:
                        //The first item is the layer name, the second is the measurement type. From there
                        //create the data source items.
                        string[] split = sg.LayerNames.Split(new char[] { '|' });
                        if (split.Length > 0)
                        {
                            foreach (string item in split)
                            {
                                // For example "A:3|B:5" gives item A with type 3 and item B with
                                // type 5. Parts without exactly one colon are skipped, and a
                                // non-numeric type makes Int32.Parse throw FormatException.
                                string[] split2 = item.Split(new char[] { ':' });
                                if (split2.Length == 2)
                                {
                                    string device = DeviceNameProvider.GetDeviceName((DeviceType)sg.DeviceId);
                                    DataSourceItem dsi = new DataSourceItem()
                                    {
                                        Device = device,
                                        ScanGroupId = sg.Id,
                                        ScanGroupName = sg.Name,
                                        Source = split2[0],
                                        MeasurementType = Int32.Parse(split2[1], CultureInfo.InvariantCulture),
                                        Group = sg.Name
                                    };

                                    DataSourceItems.Add(dsi);
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Commands
        public ICommand CreateViewCommand { get; private set; }
        /// <summary>
        /// A new view is named from the existing names, then created and selected, which saves the
        /// previously selected view first.
        /// </summary>
        public void DoCreateView(object param)
        {
            string newViewName = GetNewViewName();
            CreateView(newViewName);
        }

        private string GetNewViewName()
        {

            // NameUtil receives every current view name and a pattern that captures the number n
            // in names of the form "New View (n)".
            int nameIndex = NameUtil.GetNextNameIndex(AvailableViews.Select(s => s.Name).ToArray(), "New View \\((?<index>[0-9]+?)\\)");


            return string.Format("New View ({0})", nameIndex);
        }

        /// <summary>
        /// The view is saved with the first composition mode and then added to AvailableViews.
        /// Selecting it saves the old view's buffer and loads the new, empty view, which clears all
        /// data source selections.
        /// </summary>
        private void CreateView(string name)
        {
            using (LayoutController controller = new LayoutController())
            {
                View view = new View() { LayoutId = layoutManager.Layout.Id, Name = name, CompositionMode = CompositionModes.First().Id };
                controller.AddView(view);
                AvailableViews.Add(view);
                SelectedView = view;
            }
        }

        public ICommand OnWindowClosingCommand { get; private set; }
        /// <summary>
        /// Closing the window does the same as Apply: it saves the current view and publishes the
        /// modified event.
        /// </summary>
        public void DoOnWindowClosing(object param)
        {
            DoApplyClose(null);
        }
 

        public ICommand DeleteViewCommand { get; private set; }
        /// <summary>
        /// The busy cursor is set, and deletion proceeds only when another view remains. It removes
        /// stored shapes, shapes in the renderer, the view row and its gate configurations, in that
        /// order.
        /// </summary>
        public void DoDeleteView(object param)
        {
            MouseUtils.SetBusyState();
            if (AvailableViews.Count > 1)
            {
                using(ShapeController shapeController = new ShapeController())
                {
                    shapeController.RemoveViewShapes(layoutManager.Layout, SelectedView);
                }
                layoutManager.Renderer.ShapeManager.RemoveShapeForView(SelectedView);
                using (GateConfigurationController gateConfigurationController = new GateConfigurationController())
                {
                    using (LayoutController layoutController = new LayoutController())
                    {
                        layoutController.RemoveView(layoutManager.Layout, SelectedView);
                        gateConfigurationController.RemoveGateConfigurations(SelectedView);
                    }
                }

                View removedView = SelectedView;
                // The field is cleared directly so the SelectedView setter skips SaveViewState and
                // does not write the buffer back into the removed view.
                selectedView = null;
                AvailableViews.Remove(removedView);
                SelectedView = AvailableViews[0];
                // The event carries the newly selected view, not the removed one.
                ServiceManager.GetService<IEventAggregator>()
                                .GetEvent<ViewRemovedEvent>().Publish(new ViewEventArgs(SelectedView));
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning("Cannot delete selected view.\r\nAt least one view must exist.");
            }
        }



        #endregion

        /// <summary>
        /// Used when the dialog is opened only to add a view: cancelling is allowed, create and
        /// delete are turned off, and a view named "New View" is created and selected.
        /// </summary>
        public void SetCreateMode()
        {
            AllowCancel = true;
            AllowCreateDelete = false;
            CreateView("New View");
        }


        private bool allowCancel = false;
        public bool AllowCancel
        {
            get
            {
                return allowCancel;
            }
            set
            {
                Set(() => AllowCancel, ref allowCancel, value);
            }
        }

        public bool AllowCreateDelete
        {
            get
            {
                return allowCreateDelete;
            }
            set
            {
                Set(() => AllowCreateDelete, ref allowCreateDelete, value);
            }
        }

   
        public ICommand ApplyCloseCommand { get; private set; }                
        /// <summary>
        /// The current view is saved before the event is published, so subscribers see the updated
        /// layers and units for the layout.
        /// </summary>
        public void DoApplyClose(object param)
        {           
            SaveViewState();
            ServiceManager.GetService<IEventAggregator>()
                .GetEvent<LayoutViewsModifiedEvent>().Publish(new LayoutViewEventArgs(layoutManager.Layout, SelectedView));
            DialogResult = true;
            CloseDialog();           
        }


    }
}
