/*
 * Exposes one layout to scripts through its LayoutManager: naming, measurement reads, views,
 * scans, scan groups, areas and markers. Reads go through the manager's renderer and its shape and
 * scan managers. Each creation saves an entity through a data controller; areas and markers also
 * get a shape added to the renderer and a forced redraw so they appear at once. AddScan and
 * GetScanBounds negate Y between script coordinates and stored scan positions. The active view
 * facade is cached and rebuilt only when the renderer's active view changes.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Devices.Common;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class LayoutScriptFacade : ILayoutScriptFacade
    {
        private LayoutManager layoutManager;
        /// <summary>
        /// Cache for ActiveView, kept only while its view id matches the renderer's active view.
        /// </summary>
        private ViewScriptFacade activeView;
        public LayoutScriptFacade(LayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
        }

        public int Id
        {
            get
            {
                return this.layoutManager.Layout.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.layoutManager.Layout.Name;
            }
            set
            {
                using (var controller = new Data.Controllers.LayoutController())
                {
                    this.layoutManager.Layout.Name = value;
                    controller.UpdateLayout(this.layoutManager.Layout);
                }

            }
        }

        /// <summary>
        /// Turns the first path shape found into relative moves: the first entry is (0, 0, 0), and
        /// each later one is the step from the previous segment end, with Z always 0. Segment ends
        /// (10, 0) and (10, 5) give (0, 0, 0), (10, 0, 0), (0, 5, 0). Null is returned when the
        /// layout has no path shapes.
        /// </summary>
        public DevicePosition[] GetPath(string name)
        {
            var pathShapes = this.layoutManager.Renderer.ShapeManager.ListShapes(false).Where(s => s is PathGeometryShape).ToList();
            if (pathShapes.Count > 0)
            {
                var pathgeometry = pathShapes[0] as PathGeometryShape;
                var points = new DevicePosition[pathgeometry.PathSegments.Count + 1];
                // Starting previous at the origin makes the first step equal to the first
                // segment's end.
                var previous = new Vector3(0,0,0);
                points[0] = new DevicePosition(0, 0, 0);

                int index = 1;
                foreach (var segment in pathgeometry.PathSegments)
                {
                    var end = new Vector3((float)segment.End.X, (float)segment.End.Y, 0);
                    var step = end - previous;

                    points[index] = new DevicePosition(step.X, step.Y, 0);
                    index++;
                    previous = end;
                }

                return points;
            }
            return null;
        }

        /// <summary>
        /// Renders the data inside the given layout rectangle; the overload below also sets the
        /// output size and lets the caller choose whether filters apply.
        /// </summary>
        public float[] GetMeasurements(Rect area)
        {
            return this.layoutManager.Renderer.RenderData(area, true);
        }
        public float[] GetMeasurements(Rect bounds, Size targetSize, bool applyFilters = false)
        {
            return this.layoutManager.Renderer.RenderData(bounds, applyFilters, targetSize);
        }

        /// <summary>
        /// Activates the view on the renderer, then installs its stored gradient, or the default
        /// when none is stored, ranged to the view's data limits. The argument must be a
        /// ViewScriptFacade or the cast throws.
        /// </summary>
        public void LoadView(IViewScriptFacade viewScriptFacade)
        {
            using (var configController = new Data.Controllers.ConfigurationController())
            {
                var view = ((ViewScriptFacade)viewScriptFacade).view;

                this.layoutManager.Renderer.ActiveView = view;
                var gradientConfigurationId = view.GetGradientConfigurationId();
                var gradientConfigurationXml = configController.GetGlobalSettingValueOrDefault(gradientConfigurationId, view.LayoutId, (int)Data.Model.ObjectType.Layout, "");

                var gradientData = Core.Controls.GradientData.FromDefault();
                if (!string.IsNullOrWhiteSpace(gradientConfigurationXml))
                {
                    gradientData = Core.Controls.GradientData.FromXml(gradientConfigurationXml);
                }

                gradientData.RangeMinimum = view.MinimumDataPoint;
                gradientData.RangeMaximum = view.MaximumDataPoint;
                this.layoutManager.Renderer.GradientData = gradientData;
            }
        }

        public IViewScriptFacade ActiveView
        {
            get
            {
                // Null when the renderer has no active view.
                if(this.layoutManager.Renderer.ActiveView == null)
                {
                    return null;
                }

                // Rebuilt when there is no cached facade or its view id differs, so repeated reads
                // return the same facade object while the view stays the same.
                if (this.activeView == null || this.activeView.view.Id != this.layoutManager.Renderer.ActiveView.Id)
                {
                    this.activeView = new ViewScriptFacade(this.layoutManager, this.layoutManager.Renderer.ActiveView);
                }
                return this.activeView;
            }
        }

        public IScanScriptFacade GetScan(string name)
        {
            // The scan is found by name in the renderer's scan manager, then its record is loaded
            // by id, so the facade holds both the stored scan and its placement on this layout.
            var scanLayoutInfo = this.layoutManager.Renderer.ScanManager.GetScanByName(name);
            using (var scanController = new Data.Controllers.ScanController())
            {
                var scan = scanController.GetScan(scanLayoutInfo.ScanId);
                return new ScanScriptFacade(this.layoutManager, scan, scanLayoutInfo);
            }

        }

        public IAreaScriptFacade GetArea(string name)
        {
            // Returns the first area shape whose Area name equals name exactly, case included, or
            // null when none matches.
            var shapes = this.layoutManager.Renderer.ShapeManager.ListShapes(false);
            foreach (var shape in shapes)
            {
                if (shape is AreaShape)
                {
                    var areaShape = shape as ZENRITIX.CoreModules.Graphics.Shapes.AreaShape;
                    if ((areaShape.Entity as Area).Name == name)
                    {
                        return new AreaScriptFacade(areaShape, this.layoutManager);
                    }
                }
            }

            return null;
        }

        public IAreaScriptFacade CreateArea(string name, Rect bounds)
        {
            using (var shapeController = new Data.Controllers.ShapeController())
            {
                // The rectangle is stored by its corners: Rect(1, 2, 3, 4) gives StartX 1, StartY
                // 2, EndX 4 and EndY 6.
                var area = new Area()
                {
                    Name = name,
                    LayoutId = this.layoutManager.Layout.Id,
                    StartX = bounds.TopLeft.X,
                    StartY = bounds.TopLeft.Y,
                    EndX = bounds.BottomRight.X,
                    EndY = bounds.BottomRight.Y

                };

                // The area is saved before the shape is built, so the shape wraps the persisted
                // area; AddShape followed by ForceDraw makes it visible at once.
                shapeController.AddArea(area);
                var areaShape = new ZENRITIX.CoreModules.Graphics.Shapes.AreaShape(area, this.layoutManager);
                this.layoutManager.Renderer.AddShape(areaShape, false);
                this.layoutManager.ForceDraw();

                return new AreaScriptFacade(areaShape, this.layoutManager);
            }
        }

        public IMarkerScriptFacade CreateMarker(Point position)
        {
            using (var shapeController = new Data.Controllers.ShapeController())
            {
                var marker = new Marker()
                {
                    PositionX = position.X,
                    PositionY = position.Y,
                };

                // The marker is saved first, then wrapped in a pin shape that is added to the
                // renderer and drawn immediately.
                shapeController.AddMarker(marker);
                var pinShape = new ZENRITIX.CoreModules.Graphics.Shapes.PinShape(marker, this.layoutManager);
                this.layoutManager.Renderer.AddShape(pinShape, false);
                this.layoutManager.ForceDraw();

                return new MarkerScriptFacade(pinShape, this.layoutManager);
            }
        }

        /// <summary>
        /// Places an existing scan on this layout. The placement copies id, group, file, data sizes
        /// and write time from the scan record and uses its physical width and height as the X and
        /// Y scale. It stores the position with Y negated, so (3, 4) is kept as (3, -4).
        /// </summary>
        public void AddScan(IScanScriptFacade scan, Point position, double rotation)
        {
            using (var layoutController = new Data.Controllers.LayoutController())
            {
                var scanFacade = (ScanScriptFacade)scan;
                var scanLayoutInfo = new ScanLayoutInfo()
                {
                    ScanId = scanFacade.Scan.Id,
                    ScanGroupId = scanFacade.Scan.ScanGroupId,
                    ScanLastWriteTime = scanFacade.Scan.LastWriteTime,
                    LayoutId = this.layoutManager.Layout.Id,
                    FileId = scanFacade.Scan.FileId,
                    RotationZ = rotation,
                    Position = new Point(position.X, -position.Y),
                    ScaleX = scanFacade.Scan.Width,
                    ScaleY = scanFacade.Scan.Height,
                    ScanName = scan.Name,
                    SegmentCount = 1,
                    SizeX = scanFacade.Scan.DataWidth,
                    SizeY = scanFacade.Scan.DataHeight,
                    SourceType = Scan.CScanSource,
                };

                // Kept on the scan facade so later work through it uses this placement; the
                // placement is then saved, registered with the renderer's scan manager and has its
                // bounds recomputed.
                scanFacade.ScanLayoutInfo = scanLayoutInfo;

                layoutController.AddScanLayoutInfo(scanLayoutInfo);
                this.layoutManager.Renderer.ScanManager.AddScanLayoutInfo(scanLayoutInfo);
                scanLayoutInfo.RecalculateBounds();
            }
        }

        public IViewScriptFacade GetView(string name)
        {
            using (var layoutController = new Data.Controllers.LayoutController())
            {
                // View layers are loaded explicitly and attached to the view before it is wrapped.
                var view = layoutController.GetView(this.layoutManager.Layout, name);
                view.ViewLayers = layoutController.ListViewLayers(view);
                return new ViewScriptFacade(this.layoutManager, view);
            }
        }

        public IScanGroupScriptFacade CreateScanGroup(string name)
        {
            using (var layoutController = new Data.Controllers.LayoutController())
            {
                // A new group starts with no layer names and session index 1.
                var scanGroup = new ScanGroup()
                {
                    Name = name,
                    LayerNames = "",
                    SessionIndex = 1,
                    LayoutId = this.layoutManager.Layout.Id,
                    DeviceId = 99999
                };
                layoutController.AddScanGroup(scanGroup);

                return new ScanGroupScriptFacade(this.layoutManager, scanGroup);
            }
        }
        public IViewScriptFacade CreateView(string name)
        {
            using (var layoutController = new Data.Controllers.LayoutController())
            {
                // Minimum and maximum data points both start at 0, and LoadView passes that range
                // to the gradient until they are changed.
                var view = new View()
                {
                    CompositionMode = 0,
                    MinimumDataPoint = 0,
                    MaximumDataPoint = 0,
                    Name = name,
                    MeasurementTypeUnits = 4,
                    LayoutId = this.layoutManager.Layout.Id
                };
                layoutController.AddView(view);

                return new ViewScriptFacade(this.layoutManager, view);
            }
        }

        public void RemoveMarker(IMarkerScriptFacade marker)
        {
            MarkerScriptFacade markerFacade = (MarkerScriptFacade)marker;
            // Removed from the renderer before the marker record is deleted.
            this.layoutManager.Renderer.RemoveShape(markerFacade.PinShape);

            using (var shapeController = new Data.Controllers.ShapeController())
            {
                shapeController.RemoveMarker(markerFacade.Marker);
            }
        }

        /// <summary>
        /// Scan bounds are returned with Y flipped: the top-left becomes (Left, -Bottom) with the
        /// same size, so Left 2 and Bottom 8 give a top-left of (2, -8).
        /// </summary>
        public Rect GetScanBounds()
        {
            var bounds = this.layoutManager.Renderer.ScanManager.GetScanBounds();
            return new Rect(new Point(bounds.Left, -bounds.Bottom), bounds.Size);
        }
    }


}
