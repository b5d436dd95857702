/*
 * Turns a report selection into a ReportContext tree for one inspection and asset. selectedItems
 * maps view ids to the plates, areas and scans picked in each view. LoadLayouts builds one
 * ReportLayout per distinct layout, and LoadViewsForLayout adds that layout's selected views. The
 * per-view loaders then attach plates, areas, scans and filters, and plates and areas also collect
 * the pin and section shapes inside their bounds. CreateSummary must run after LoadLayouts,
 * because it reads the layouts and their per-owner layer lists to build min/max/average rows,
 * while progress text is published through the event aggregator as each piece is built.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Reporting.Model;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZENRITIX.CoreModules.Reporting
{
    /// <summary>
    /// Every member is static, and each method opens and disposes its own controllers, so no state
    /// is kept between BuildContext calls.
    /// </summary>
    public class ReportContextBuilder
    {

        /// <summary>
        /// The steps run in a fixed order. The ReportInspection is assigned first because
        /// CreateHeaders reads its Asset and Name through reportContext.Inspection, and the summary
        /// comes last because it walks the layouts that LoadLayouts fills. An empty selectedItems
        /// yields one header, no layouts and no summary items.
        /// </summary>
        public static ReportContext BuildContext(Dictionary<int, List<SelectedReportItemState>> selectedItems, Inspection inspection, Location asset)
        {

            var reportContext = new ReportContext();

            var reportInspection = new ReportInspection(inspection, asset);
            reportContext.Inspection = reportInspection;
            CreateHeaders(reportContext);
            LoadLayouts(selectedItems, reportInspection);
            CreateSummary(reportContext);

            return reportContext;
        }

        private static void CreateHeaders(ReportContext reportContext)
        {
            // Exactly one header is produced, carrying the asset and inspection names as held by
            // the ReportInspection wrapper.
            var header = new ReportHeader()
            {
                AssetName = reportContext.Inspection.Asset.Name,
                InspectionName = reportContext.Inspection.Name
            };


            reportContext.Headers.AddItem(header);
        }

        private static void CreateSummary(ReportContext reportContext)
        {

            // Summary rows come from each layout's per-owner lists rather than from its views, so
            // one summary item covers one plate, area or scan across every view that shows it. For
            // example, plate 12 selected in views 5 and 7 of layout A gives one item named from
            // the first layer, with two view rows.
            foreach (ReportLayout reportLayout in reportContext.Inspection.Layouts.Items)
            {
                foreach (ReportLayerList<ReportPlate> reportPlateList in reportLayout.Plates.Items)
                {
                    // Created lazily on the first layer, so a list with no layers adds no summary
                    // item. The title takes the layout name and the first layer's name.
                    ReportSummaryItem reportSummaryItem = null;
                    foreach (ReportPlate reportPlate in reportPlateList.Layers.Items)
                    {
                        if (reportSummaryItem == null)
                        {
                            reportSummaryItem = new ReportSummaryItem() { Name = string.Format("Plate: {0}/{1}", reportLayout.Name, reportPlate.Name) };
                        }

                        // The unit label depends on both the view's measurement type units and the
                        // layout's Metric/Imperial choice made in LoadLayouts.
                        var units = MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)reportPlate.View.MeasurementTypeUnits, reportLayout.MeasurementUnit);

                        var summaryViewItem = new ReportSummaryViewItem()
                        {
                            Name = string.Format("{0}", reportPlate.ViewName),
                            Minimum = reportPlate.Min,
                            Maximum = reportPlate.Max,
                            Average = reportPlate.Avg,
                            Units = units
                        };

                        reportSummaryItem.SummaryLayers.AddItem(summaryViewItem);

                    }

                    if (reportSummaryItem != null)
                    {
                        reportContext.SummaryItems.AddItem(reportSummaryItem);
                    }
                }

                // Areas follow the plate pattern: one summary item per area list, one row per view
                // layer.
                foreach (ReportLayerList<ReportArea> reportAreaList in reportLayout.Areas.Items)
                {
                    ReportSummaryItem reportSummaryItem = null;
                    foreach (ReportArea reportArea in reportAreaList.Layers.Items)
                    {
                        if (reportSummaryItem == null)
                        {
                            reportSummaryItem = new ReportSummaryItem() { Name = string.Format("Area: {0}/{1}", reportLayout.Name, reportArea.Name) };
                        }

                        var units = MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)reportArea.View.MeasurementTypeUnits, reportLayout.MeasurementUnit);

                        var summaryViewItem = new ReportSummaryViewItem()
                        {
                            Name = string.Format("{0}", reportArea.ViewName),
                            Minimum = reportArea.Min,
                            Maximum = reportArea.Max,
                            Average = reportArea.Avg,
                            Units = units
                        };

                        reportSummaryItem.SummaryLayers.AddItem(summaryViewItem);

                    }

                    if (reportSummaryItem != null)
                    {
                        reportContext.SummaryItems.AddItem(reportSummaryItem);
                    }
                }

                foreach (ReportLayerList<ReportScan> reportScanList in reportLayout.Scans.Items)
                {
                    ReportSummaryItem reportSummaryItem = null;
                    foreach (ReportScan reportScan in reportScanList.Layers.Items)
                    {

                        // Only scans whose layout info has source type CScanSource get rows. A
                        // list holding only other sources leaves reportSummaryItem null and so
                        // adds no summary item.
                        if (reportScan.ScanLayoutInfo.SourceType == Scan.CScanSource)
                        {
                            if (reportSummaryItem == null)
                            {
                                reportSummaryItem = new ReportSummaryItem() { Name = string.Format("Scan: {0}/{1}", reportLayout.Name, reportScan.Name) };
                            }

                            var units = MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)reportScan.View.MeasurementTypeUnits, reportLayout.MeasurementUnit);

                            var summaryViewItem = new ReportSummaryViewItem()
                            {
                                Name = string.Format("{0}", reportScan.ViewName),
                                Minimum = reportScan.Min,
                                Maximum = reportScan.Max,
                                Average = reportScan.Avg,
                                Units = units
                            };


                            reportSummaryItem.SummaryLayers.AddItem(summaryViewItem);
                        }

                    }

                    if (reportSummaryItem != null)
                    {
                        reportContext.SummaryItems.AddItem(reportSummaryItem);
                    }
                }
            }
        }

        /// <summary>
        /// Each selected view id is resolved to its layout, and a layout is built only the first
        /// time one of its views is met; later views of that layout are picked up by
        /// LoadViewsForLayout. For example, views 5 and 7 on layout A and view 9 on layout B give
        /// layout A (views 5 and 7) and layout B (view 9), in the order the keys are enumerated.
        /// </summary>
        private static void LoadLayouts(Dictionary<int, List<SelectedReportItemState>> selectedItems, ReportInspection reportInspection)
        {
            // Both controllers stay open for the whole loop and are disposed once every layout is
            // built.
            using (var configurationController = new ConfigurationController())
            {
                using (var layoutController = new LayoutController())
                {

                    var layoutsProcessed = new List<Layout>();

                    foreach (var viewId in selectedItems.Keys)
                    {
                        var view = layoutController.GetView(viewId);

                        var layout = layoutController.GetLayout(view.LayoutId);

                        // Deduplication goes through List.Contains, i.e. Layout.Equals, so a
                        // layout is skipped only when GetLayout returns an object equal to one
                        // already added.
                        if (!layoutsProcessed.Contains(layout))
                        {
                            WriteProgress(String.Format("Building context for layout '{0}'", layout.Name));

                            layoutsProcessed.Add(layout);

                            WriteProgress(string.Format("Loading Layout"));

                            // The render context is created once per layout and later serves shape
                            // queries, plate world bounds and the filter pipeline, so every view
                            // of the layout shares it.
                            var renderContext = new ReportRenderContext(reportInspection.Inspection, layout);

                            var reportLayout = new ReportLayout(reportInspection, layout, renderContext);

                            MeasurementUnit measurementUnit = MeasurementUnit.Metric;
                            // The setting is read for this layout id with "Metric" as the default.
                            // Any other returned text, whatever its spelling, selects Imperial.
                            var globalSettings = configurationController.GetGlobalSettingValueOrDefault<string>("MeasurementUnit", layout.Id, (int)ZENRITIX.Data.Model.ObjectType.Layout, "Metric");
                            if (globalSettings != "Metric")
                            {
                                measurementUnit = MeasurementUnit.Imperial;
                            }
                            reportLayout.MeasurementUnit = measurementUnit;

                            // This fills the layout's Plates, Areas and Scans owner lists that
                            // CreateSummary reads later.
                            LoadViewsForLayout(selectedItems, reportLayout);

                            reportInspection.Layouts.AddItem(reportLayout);

                        }


                    }
                }
            }
        }

        /// <summary>
        /// Walks every selected view id again and keeps only views whose LayoutId matches this
        /// layout, so each distinct layout costs one GetView and one ListViewLayers per selected
        /// view. Each matching view becomes a ReportView, is filled by the four loaders and is then
        /// added to the layout's layers.
        /// </summary>
        private static void LoadViewsForLayout(Dictionary<int, List<SelectedReportItemState>> selectedItems, ReportLayout reportLayout)
        {
            WriteProgress(String.Format("Loading views for layout"));
            using (var layoutController = new LayoutController())
            {
                foreach (var viewId in selectedItems.Keys)
                {
                    var view = layoutController.GetView(viewId);

                    // Layers are loaded onto every fetched view, including views the layout check
                    // below discards.
                    view.ViewLayers = layoutController.ListViewLayers(view);

                    if (view.LayoutId == reportLayout.Layout.Id)
                    {
                        WriteProgress(string.Format("Building View '{0}'", view.Name));
                        var reportView = new ReportView(reportLayout, view);

                        // The plate, area and scan loaders index selectedItems[view.Id], so
                        // view.Id must be a key in the dictionary or the indexer throws
                        // KeyNotFoundException.
                        LoadPlatesForView(selectedItems, reportLayout, reportView);
                        LoadAreasForView(selectedItems, reportLayout, reportView);
                        LoadScansForView(selectedItems, reportLayout, reportView);
                        LoadFiltersForView(selectedItems, reportLayout, reportView);

                        reportLayout.Layers.AddItem(reportView);

                    }
                }
            }

        }

        /// <summary>
        /// Filters come from the layout's render-context pipeline, so every view in the same layout
        /// receives the same filter list, and selectedItems is not consulted. Disabled filters are
        /// still built with their parameters but are not attached to the view.
        /// </summary>
        private static void LoadFiltersForView(Dictionary<int, List<SelectedReportItemState>> selectedItems, ReportLayout reportLayout, ReportView reportLayer)
        {
            foreach (var filter in reportLayout.RenderContext.FilterPipeline.Filters)
            {
                var reportFilter = new ReportFilter(reportLayer.View, reportLayout, filter);

                foreach (var filterControl in filter.FilterControls)
                {
                    // Each control's value is read by reflection from the filter instance. Doubles
                    // are rounded to one decimal with the default to-even midpoint rule, so
                    // 3.14159 shows as " - 3.1" and 2.25 as " - 2.2".
                    var value = filterControl.PropertyInfo.GetValue(filter);
                    if (value is double)
                    {
                        value = Math.Round((double)value, 1);
                    }

                    // The Enabled control is left out of the parameters because enablement is
                    // applied by the check below.
                    if (filterControl.Name != "Enabled")
                    {
                        var reportFilterParameter = new ReportFilterParameter(reportLayout, reportFilter, filterControl.Name, " - " + value.ToString());

                        reportFilter.Parameters.AddItem(reportFilterParameter);
                    }

                }


                if (filter.Enabled)
                {
                    reportLayer.Filters.AddItem(reportFilter);
                }
            }
        }

        /// <summary>
        /// Only entries typed PlateInfo are taken from this view's selection. Each plate becomes a
        /// ReportPlate on the view, gets AScans, markers, BScans and profiles from shapes within
        /// the plate's world bounds, and is then filed into the layout-wide list for its plate id.
        /// </summary>
        private static void LoadPlatesForView(Dictionary<int, List<SelectedReportItemState>> selectedItems, ReportLayout reportLayout, ReportView reportView)
        {
            var view = reportView.View;

            using (var plateController = new PlateController())
            {
                foreach (var viewLayer in selectedItems[view.Id])
                {
                    if (viewLayer.SelectedItemType == typeof(ZENRITIX.Data.EF.PlateInfo))
                    {
                        var plate = plateController.GetPlate(viewLayer.SelectedItemId);
                        WriteProgress(string.Format("Building Plate '{0}'", plate.Name));
                        var reportPlate = new ReportPlate(reportView, reportLayout, plate);
                        reportView.Plates.AddItem(reportPlate);

                        // These run after the ReportPlate exists because they read its
                        // ReportLayout render context and Plate to compute bounds.
                        LoadAScansForPlate(reportLayout, reportPlate, reportView);
                        LoadMarkersForPlate(reportLayout, reportPlate, reportView);
                        LoadBScansForPlate(reportLayout, reportPlate, reportView);
                        LoadProfilesForPlate(reportLayout, reportPlate, reportView);

                        ReportLayerList<ReportPlate> reportPlateList = null;
                        // A linear search finds an existing list owned by this plate id. A plate
                        // chosen in several views of one layout therefore lands in a single list
                        // with one layer per view, which is the grouping CreateSummary relies on.
                        foreach (ILayerList layerList in reportLayout.Plates.Items)
                        {
                            if (layerList.OwnerId == reportPlate.Plate.Id)
                            {
                                reportPlateList = (ReportLayerList<ReportPlate>)layerList;
                                break;
                            }
                        }

                        if (reportPlateList == null)
                        {
                            reportPlateList = new ReportLayerList<ReportPlate>(reportPlate.Plate.Id);
                            reportLayout.Plates.AddItem(reportPlateList);
                        }

                        reportPlateList.Layers.AddItem(reportPlate);
                    }
                }
            }
        }

        /// <summary>
        /// A scan needs a ScanLayoutInfo for this scan and layout. When GetScanLayoutInfo returns
        /// null, the scan is skipped entirely, with no progress message and no entry in the view or
        /// layout lists.
        /// </summary>
        private static void LoadScansForView(Dictionary<int, List<SelectedReportItemState>> selectedItems, ReportLayout reportLayout, ReportView reportView)
        {
            var view = reportView.View;

            using (var layoutController = new LayoutController())
            using (var scanController = new ScanController())
            {
                foreach (var viewLayer in selectedItems[view.Id])
                {
                    if (viewLayer.SelectedItemType == typeof(ZENRITIX.Data.EF.Scan))
                    {
                        var scan = scanController.GetScan(viewLayer.SelectedItemId);
                        var scanLayoutInfo = layoutController.GetScanLayoutInfo(scan.Id, reportLayout.Layout.Id);
                        if (scanLayoutInfo != null)
                        {
                            WriteProgress(string.Format("Building Scan '{0}'", scan.Name));
                            var reportScan = new ReportScan(reportView, reportLayout, scan, scanLayoutInfo);
                            reportView.Scans.AddItem(reportScan);

                            // The same owner-id grouping as plates, keyed on the scan id.
                            ReportLayerList<ReportScan> reportScanList = null;
                            foreach (ILayerList layerList in reportLayout.Scans.Items)
                            {
                                if (layerList.OwnerId == reportScan.Scan.Id)
                                {
                                    reportScanList = (ReportLayerList<ReportScan>)layerList;
                                    break;
                                }
                            }

                            if (reportScanList == null)
                            {
                                reportScanList = new ReportLayerList<ReportScan>(reportScan.Scan.Id);
                                reportLayout.Scans.AddItem(reportScanList);
                            }

                            reportScanList.Layers.AddItem(reportScan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Areas are fetched through the shape controller and loaded like plates, but their shape
        /// loaders run with markers last, and bounds come from the area's stored start and end
        /// coordinates.
        /// </summary>
        private static void LoadAreasForView(Dictionary<int, List<SelectedReportItemState>> selectedItems, ReportLayout reportLayout, ReportView reportView)
        {
            var view = reportView.View;
            using (var shapeController = new ShapeController())
            {
                foreach (var viewLayer in selectedItems[view.Id])
                {
                    if (viewLayer.SelectedItemType == typeof(ZENRITIX.Data.EF.Area))
                    {
                        var area = shapeController.GetArea(viewLayer.SelectedItemId);
                        WriteProgress(string.Format("Building Area '{0}'", area.Name));
                        var reportArea = new ReportArea(reportView, reportLayout, area);
                        reportView.Areas.AddItem(reportArea);

                        LoadAScansForArea(reportLayout, reportArea, reportView);
                        LoadBScansForArea(reportLayout, reportArea, reportView);
                        LoadProfilesForArea(reportLayout, reportArea, reportView);
                        LoadMarkersForArea(reportLayout, reportArea, reportView);

                        ReportLayerList<ReportArea> reportAreaList = null;
                        foreach (ILayerList layerList in reportLayout.Areas.Items)
                        {
                            if (layerList.OwnerId == reportArea.Area.Id)
                            {
                                reportAreaList = (ReportLayerList<ReportArea>)layerList;
                                break;
                            }
                        }

                        if (reportAreaList == null)
                        {
                            reportAreaList = new ReportLayerList<ReportArea>(reportArea.Area.Id);
                            reportLayout.Areas.AddItem(reportAreaList);
                        }

                        reportAreaList.Layers.AddItem(reportArea);
                    }
                }
            }
        }

        /// <summary>
        /// The WPF Rect built from two points spans both corners in either order. For example,
        /// start (10,40) and end (30,20) give X 10, Y 20, width 20 and height 20 before InvertY is
        /// applied.
        /// </summary>
        private static Rect GetAreaBounds(ReportArea reportArea)
        {
            var area = reportArea.Area;
            return new Rect(new Point(area.StartX, area.StartY), new Point(area.EndX, area.EndY)).InvertY();
        }

        /// <summary>
        /// Plate bounds come from the render context in world coordinates, unlike area bounds,
        /// which are built from stored coordinates.
        /// </summary>
        private static Rect GetPlateBounds(ReportPlate reportPlate)
        {
            return reportPlate.ReportLayout.RenderContext.GetPlateWorldBounds(reportPlate.Plate);
        }

        /// <summary>
        /// Adds every AScanPin pin shape inside the area bounds whose entity has this view's id or
        /// ViewId 0, so pins with ViewId 0 appear under every view's area.
        /// </summary>
        private static void LoadAScansForArea(ReportLayout reportLayout, ReportArea reportArea, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {
                var areaBounds = GetAreaBounds(reportArea);
                reportLayout.RenderContext.ListShapes(areaBounds);
                var pinShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.PinShape>(areaBounds);
                foreach (var pinShape in pinShapes)
                {
                    if (pinShape.Entity.ViewId == 0 || pinShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (pinShape.Marker.Type == (int)ZENRITIX.Data.Model.MarkerType.AScanPin)
                        {
                            WriteProgress(string.Format("Building AScan"));
                            var reportAScan = new ReportAScan(view, reportLayout, pinShape.Marker);
                            reportArea.AScans.AddItem(reportAScan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same query and tests as LoadAScansForArea, but bounded by the plate's world bounds and
        /// added to reportPlate.AScans.
        /// </summary>
        private static void LoadAScansForPlate(ReportLayout reportLayout, ReportPlate reportPlate, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {
                var plateBounds = GetPlateBounds(reportPlate);
                reportLayout.RenderContext.ListShapes(plateBounds);
                var pinShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.PinShape>(plateBounds);
                foreach (var pinShape in pinShapes)
                {
                    if (pinShape.Entity.ViewId == 0 || pinShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (pinShape.Marker.Type == (int)ZENRITIX.Data.Model.MarkerType.AScanPin)
                        {
                            WriteProgress(string.Format("Building AScan"));
                            var reportAScan = new ReportAScan(view, reportLayout, pinShape.Marker);
                            reportPlate.AScans.AddItem(reportAScan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Complements LoadAScansForPlate: the same pin shapes and view test, but every marker type
        /// other than AScanPin becomes a ReportMarker. Together the two loaders split all matching
        /// pins between AScans and markers.
        /// </summary>
        private static void LoadMarkersForPlate(ReportLayout reportLayout, ReportPlate reportPlate, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {

                var plateBounds = GetPlateBounds(reportPlate);
                var pinShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.PinShape>(plateBounds);

                foreach (var pinShape in pinShapes)
                {
                    if (pinShape.Entity.ViewId == 0 || pinShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (pinShape.Marker.Type != (int)ZENRITIX.Data.Model.MarkerType.AScanPin)
                        {
                            WriteProgress(string.Format("Building Marker"));
                            var reportMarker = new ReportMarker(view, reportLayout, pinShape.Marker);
                            reportPlate.Markers.AddItem(reportMarker);
                        }
                    }
                }

                reportPlate.Markers.OrderBy(x => x.Index);
            }
        }

        /// <summary>
        /// Like LoadMarkersForPlate, but bounded by the area's own rectangle and added to
        /// reportArea.Markers.
        /// </summary>
        private static void LoadMarkersForArea(ReportLayout reportLayout, ReportArea reportArea, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {

                var areaBounds = GetAreaBounds(reportArea);
                var pinShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.PinShape>(areaBounds);

                foreach (var pinShape in pinShapes)
                {
                    if (pinShape.Entity.ViewId == 0 || pinShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (pinShape.Marker.Type != (int)ZENRITIX.Data.Model.MarkerType.AScanPin)
                        {
                            WriteProgress(string.Format("Building Marker"));
                            var reportMarker = new ReportMarker(view, reportLayout, pinShape.Marker);
                            reportArea.Markers.AddItem(reportMarker);
                        }
                    }
                }

                reportArea.Markers.OrderBy(x => x.Index);
            }

        }

        /// <summary>
        /// Section shapes with Type 2 become BScans; the view test matches the one in the pin
        /// loaders.
        /// </summary>
        private static void LoadBScansForArea(ReportLayout reportLayout, ReportArea reportArea, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {

                var areaBounds = GetAreaBounds(reportArea);
                var sectionShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.SectionShape>(areaBounds);
                foreach (var sectionShape in sectionShapes)
                {
                    if (sectionShape.Entity.ViewId == 0 || sectionShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (sectionShape.Section.Type == 2) //BScan
                        {
                            WriteProgress(string.Format("Building BScan"));
                            var reportBScan = new ReportBScan(view, reportLayout, sectionShape.Section);
                            reportArea.BScans.AddItem(reportBScan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as LoadBScansForArea, but bounded by the plate's world bounds.
        /// </summary>
        private static void LoadBScansForPlate(ReportLayout reportLayout, ReportPlate reportPlate, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {

                var plateBounds = GetPlateBounds(reportPlate);
                var sectionShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.SectionShape>(plateBounds);
                foreach (var sectionShape in sectionShapes)
                {
                    if (sectionShape.Entity.ViewId == 0 || sectionShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (sectionShape.Section.Type == 2) //BScan
                        {
                            WriteProgress(string.Format("Building BScan"));
                            var reportBScan = new ReportBScan(view, reportLayout, sectionShape.Section);
                            reportPlate.BScans.AddItem(reportBScan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Profiles use the same section query with Type 1, so the BScan and profile loaders split
        /// section shapes by type.
        /// </summary>
        private static void LoadProfilesForArea(ReportLayout reportLayout, ReportArea reportArea, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {
                var areaBounds = GetAreaBounds(reportArea);
                var sectionShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.SectionShape>(areaBounds);

                foreach (var sectionShape in sectionShapes)
                {
                    if (sectionShape.Entity.ViewId == 0 || sectionShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (sectionShape.Section.Type == 1) //Profile
                        {
                            WriteProgress(string.Format("Building Profile"));
                            var reportProfile = new ReportProfile(view, reportLayout, sectionShape.Section);
                            reportArea.Profiles.AddItem(reportProfile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as LoadProfilesForArea, but bounded by the plate's world bounds and added to
        /// reportPlate.Profiles.
        /// </summary>
        private static void LoadProfilesForPlate(ReportLayout reportLayout, ReportPlate reportPlate, ReportView reportLayer)
        {
            var view = reportLayer.View;

            using (var shapeController = new ShapeController())
            {
                var plateBounds = GetPlateBounds(reportPlate);
                var sectionShapes = reportLayout.RenderContext.ListShapes<ZENRITIX.CoreModules.Graphics.Shapes.SectionShape>(plateBounds);

                foreach (var sectionShape in sectionShapes)
                {
                    if (sectionShape.Entity.ViewId == 0 || sectionShape.Entity.ViewId == reportLayer.View.Id)
                    {
                        if (sectionShape.Section.Type == 1) //Profile
                        {
                            WriteProgress(string.Format("Building Profile"));
                            var reportProfile = new ReportProfile(view, reportLayout, sectionShape.Section);
                            reportPlate.Profiles.AddItem(reportProfile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The default overload marks the message as Information.
        /// </summary>
        private static void WriteProgress(string message)
        {
            WriteProgress(message, ProgressMessageType.Information);
        }

        /// <summary>
        /// The event aggregator is looked up from ServiceManager on every call rather than cached,
        /// and the message reaches subscribers through ProgressMessageEvent.
        /// </summary>
        private static void WriteProgress(string message, ProgressMessageType progressMessageType)
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<ProgressMessageEvent>().Publish(new ProgressMessageEventArgs(message, progressMessageType));
        }

        /// <summary>
        /// Copies each tag listed for parentId and objectType into parent.TagProperties as a
        /// name/value ReportTag, in the order ListTags returns them. Nothing is cleared first, so
        /// repeated calls add duplicates.
        /// </summary>
        internal static void LoadTagProperties(BaseDataSource parent, ObjectType objectType, int parentId)
        {
            using (var tagController = new TagController())
            {
                tagController.ListTags(parentId, objectType).ForEach(tag => parent.TagProperties.AddItem(new ReportTag() { Name = tag.Tag, Value = tag.Value }));
            }
        }
    }
}
