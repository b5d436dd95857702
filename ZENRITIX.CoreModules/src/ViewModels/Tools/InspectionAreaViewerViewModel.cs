/*
 * Shows a table of statistics for one inspection area shape in a layout: the average, then the
 * minimum and maximum values with their positions in area and layout coordinates. The constructor
 * subscribes to aggregator events. Later events make LoadAreaData rebuild the whole table when
 * this tool opens, when the renderer's filter pipeline changes while the area is active in the
 * active view, or when the layout's measurement unit changes. Closing this tool unsubscribes and
 * detaches it from the shape. Activating it shows its own status bar.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Scripting;
using ZENRITIX.CoreModules.Scripting.Facades;
using ZENRITIX.Data.EF;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Milabex.WPF.ViewModels;
using FilterPipelineEventArgs = ZENRITIX.Core.Graphics.Filters.FilterPipelineEventArgs;
using ZENRITIX.Core.Graphics.Filters;
using System.Windows;
using Milabex.Core;
using ZENRITIX.CoreModules.Graphics.Measurements;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class InspectionAreaViewerViewModel : ToolItemViewModel
    {
        /// <summary>
        /// Value of the active view's MeasurementTypeUnits that makes TransformMeasurement convert
        /// values to the small unit instead of rounding them.
        /// </summary>
        private const int BitMeasurementTypeUnits = 50;

        /// <summary>
        /// LoadAreaData replaces the whole table rather than editing rows, so bindings see a new
        /// reference each time.
        /// </summary>
        public DataTable AreaData
        {
            get { return areaData; }
            set
            {
                Set(() => AreaData, ref areaData, value);
            }
        }

        StatusBarViewModel StatusBar { get; set; }

        DataTable areaData;
        /// <summary>
        /// Used to ignore unit-change events that repeat the current unit, and read by
        /// TransformMeasurement for value columns.
        /// </summary>
        MeasurementUnit activeMeasurementUnit = MeasurementUnit.Metric;
        LayoutManager layoutManager;

        AreaShape areaShape;

        public InspectionAreaViewerViewModel(LayoutManager layoutManager, AreaShape areaShape)
        {
            // The title combines the layout and area names and is not passed through the
            // translation manager.
            Title = string.Format("Inspection Area [{0} - {1}]", layoutManager.Layout.Name, areaShape.Area.Name);
            this.layoutManager = layoutManager;
            this.areaShape = areaShape;
            CreateStatusBar();
            // These subscriptions stay active until OnToolItemClosing runs for this same instance,
            // so each handler must filter out events meant for other tools or layouts.
            SubscribeEvents();
        }

        private void CreateStatusBar()
        {
            StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }

        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemOpenedEvent>().Subscribe(OnToolItemOpened);
            eventAggregator.GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
            eventAggregator.GetEvent<ToolItemClosingEvent>().Subscribe(OnToolItemClosing);
            eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitActivated);
            eventAggregator.GetEvent<FilterPipelineChangedEvent>().Subscribe(OnFilterPipelineChanged);
            eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>().Subscribe(OnFilterPipelineFilterChanged);

        }

        private void UnsubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemOpenedEvent>().Unsubscribe(OnToolItemOpened);
            eventAggregator.GetEvent<ToolItemActivatedEvent>().Unsubscribe(OnToolItemActivated);
            eventAggregator.GetEvent<ToolItemClosingEvent>().Unsubscribe(OnToolItemClosing);
            eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Unsubscribe(OnMeasurementUnitActivated);
            eventAggregator.GetEvent<FilterPipelineChangedEvent>().Unsubscribe(OnFilterPipelineChanged);
             eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>().Unsubscribe(OnFilterPipelineFilterChanged);
        }
       

        private void OnFilterPipelineFilterChanged(FilterChangedEventArgs args)
        {
                // Reacts only to this layout's renderer pipeline while the area is active, and
                // skips intermediate events so a filter still being edited does not rebuild the
                // table at each step.
                if (args.FilterPipeline == layoutManager.Renderer.FilterPipeline && areaShape.IsActiveInView(layoutManager.Renderer.ActiveView) && !args.IsIntermediateEvent)
                {
                    LoadAreaData();
                }
        }

        private void OnFilterPipelineChanged(FilterPipelineEventArgs args)
        {
                if (args.FilterPipeline == layoutManager.Renderer.FilterPipeline && areaShape.IsActiveInView(layoutManager.Renderer.ActiveView))
                {
                    LoadAreaData();
                }
        }

        private void OnMeasurementUnitActivated(MeasurementUnitEventArgs args)
        {
            // Matches the event to this view through the area's LayoutId, and reloads only when
            // the unit actually differs from the tracked one.
            if ((areaShape.Entity as Area).LayoutId == args.Host.ItemId && args.MeasurementUnit != activeMeasurementUnit)
            {
                activeMeasurementUnit = args.MeasurementUnit;
                LoadAreaData();
            }

        }

        private void OnToolItemOpened(ToolItemEventArgs args)
        {
            // The first load happens here, when the tool item opens, not in the constructor.
            if (args.ViewModel == this)
            {
                LoadAreaData();
            }
        }

        /// <summary>
        /// Builds six columns. The Average row fills only Measurement and Value. Then one row
        /// follows for each minimum position and one for each maximum position. With two minimum
        /// positions, the rows are labelled "Minimum" and "" and both carry the same minimum value.
        /// </summary>
        private void LoadAreaData()
        {
            TableScriptWrapper tableWrapper = new TableScriptWrapper();


            // This local shadows the field, so the column headers and coordinates use the layout's
            // current unit, while TransformMeasurement uses the field.
            MeasurementUnit activeMeasurementUnit = layoutManager.MeasurementUnit;
            AreaScriptFacade areaFacade = new AreaScriptFacade(areaShape, layoutManager);
            tableWrapper.AddHeaders(new string[] { "Measurement", string.Format("Value"), string.Format("Area X ({0})", activeMeasurementUnit.LargeUnitName), string.Format("Area Y ({0})", activeMeasurementUnit.LargeUnitName), string.Format("Layout X ({0})", activeMeasurementUnit.LargeUnitName), string.Format("Layout Y ({0})", activeMeasurementUnit.LargeUnitName) });

            tableWrapper.AddRow(new object[] { "Average", TransformMeasurement(areaFacade.CalculatedAverage) });

            string header = "Minimum";
            foreach (Point minimumPosition in areaFacade.MinimumPositions)
            {
                Point layoutPosition = areaFacade.TransformPointToLayoutPosition(minimumPosition);
                // Positions are treated as millimetres and converted to the large unit with 3
                // decimals, for both the area point and its layout transform.
                tableWrapper.AddRow(new object[] { header, TransformMeasurement(areaFacade.CalculatedMinimum), activeMeasurementUnit.ToLargeUnitFromMM(minimumPosition.X, 3), activeMeasurementUnit.ToLargeUnitFromMM(minimumPosition.Y, 3), activeMeasurementUnit.ToLargeUnitFromMM(layoutPosition.X, 3), activeMeasurementUnit.ToLargeUnitFromMM(layoutPosition.Y, 3) });
                header = ""; // Show Header only first time
            }
            header = "Maximum";
            foreach (Point maximumPosition in areaFacade.MaximumPositions)
            {
                Point layoutPosition = areaFacade.TransformPointToLayoutPosition(maximumPosition);
                tableWrapper.AddRow(new object[] { header, TransformMeasurement(areaFacade.CalculatedMaximum), activeMeasurementUnit.ToLargeUnitFromMM(maximumPosition.X, 3), activeMeasurementUnit.ToLargeUnitFromMM(maximumPosition.Y, 3), activeMeasurementUnit.ToLargeUnitFromMM(layoutPosition.X, 3), activeMeasurementUnit.ToLargeUnitFromMM(layoutPosition.Y, 3) });
                header = ""; // Show Header only first time
            }


            AreaData = tableWrapper.DataTable;

        }
        /// <summary>
        /// When the active view's option equals BitMeasurementTypeUnits, the value is taken as
        /// millimetres and converted to the small unit with 0 decimals. Otherwise it is only
        /// rounded to 2 decimals, so 12.3456 becomes 12.35.
        /// </summary>
        private double TransformMeasurement(double value)
        {
            int selectedOption = layoutManager.Renderer.ActiveView.MeasurementTypeUnits;
            switch (selectedOption)
            {
                case BitMeasurementTypeUnits:
                    return activeMeasurementUnit.ToSmallUnitFromMM(value, 0);
                default: return Math.Round(value, 2);
            }
        }

       

        private void OnToolItemClosing(ToolItemEventArgs args)
        {
            if (args.ViewModel == this)
            {
                // Acts only for its own tool item. It unsubscribes first so no later event reloads
                // a closed view, then clears the shape's link to this view model.
                UnsubscribeEvents();
                areaShape.ContentViewModel = null;
            }
        }

        private void OnToolItemActivated(ToolItemEventArgs args)
        {
            if (args.ViewModel == this)
            {
                // Installs the status bar created in the constructor, whose text starts as the
                // translated "Ready".
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
              
            }
        }

        bool isLoadingVisible;
        public bool IsLoadingVisible
        {
            get { return isLoadingVisible; }
            set
            {
                Set(() => IsLoadingVisible, ref isLoadingVisible, value);
            }
        }





        public void ClearContent()
        {
            // The explicit notification below is raised no matter how Set treats an unchanged null
            // value.
            AreaData = null;
            NotifyPropertyChanged(() => AreaData);
        }


        /// <summary>
        /// Contains no await, so the reload runs synchronously on the caller's thread before the
        /// method returns.
        /// </summary>
        public async void RefreshContent()
        {
            LoadAreaData();
        }

        #region Copy to ClipBoard


        /// <summary>
        /// Command that copies content of dataset to clip board
        /// </summary>
        public ICommand CopyToClipboardCommand { get; private set; }

        /// <summary>
        /// Produces tab-separated text. Every header and cell is followed by a tab, including the
        /// last one in each line, and each line ends with a newline. AreaData must already be
        /// loaded.
        /// </summary>
        private void DoCopyToClipboard(object param)
        {
            var strBuilder = new System.Text.StringBuilder();

            for (int i = 0; i < AreaData.Columns.Count; i++)
            {
                strBuilder.Append((string.Format("{0}\t", AreaData.Columns[i].ColumnName)));
            }
            strBuilder.AppendLine();
            for (int i = 0; i < AreaData.Rows.Count; i++)
            {
                var row = AreaData.Rows[i];

                for (int j = 0; j < AreaData.Columns.Count; j++)
                {
                    var itemObject = row[j];
                    strBuilder.Append((string.Format("{0}\t", itemObject.ToString())));
                }
                strBuilder.AppendLine();
            }

            // Replaces the current clipboard content with the built text.
            System.Windows.Clipboard.SetText(strBuilder.ToString());
        }
        #endregion
    }
}
