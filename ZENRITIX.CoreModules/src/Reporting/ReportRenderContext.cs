using Milabex.Core;
using Milabex.WPF.Controls;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Services;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.Graphics.Rendering;
using RenderUtils = ZENRITIX.CoreModules.Graphics.Rendering.RenderUtils;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.Reporting.Model;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.Graphics.DirectX;
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZENRITIX.CoreModules.Utils;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Controls.LayoutView;
using ZENRITIX.CoreModules.Controls.LayoutView.LayoutManager;
using ZENRITIX.CoreModules.Controls.Tools.DXFLibrary;
using ZENRITIX.Core.Graphics.Filters;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Reporting
{
    public class ReportRenderContext
    {
        private const int REPORT_PROFILE_HEIGHT = 200;
        private const int REPORT_ASCAN_WIDTH = 850;
        private const int REPORT_ASCAN_HEIGHT = 400;

        private Inspection inspection;
        private Layout layout;

        public bool HasDXF { get; private set; }

        private XamlRenderHelper xamlRenderHelper;
        private BScanRenderHelper bscanRenderHelper;
        private ProfileRenderHelper profileRenderHelper;

        private LayoutManager layoutManager;

        
        public ReportRenderContext(Inspection inspection, Layout layout)
        {
            this.inspection = inspection;
            this.layout = layout;

            BuildLayoutManager();

            BuildDXFRenderer();
            BuildRenderHelpers();
        }

        public List<IShape> ListShapes(Rect areaBounds)
        {
            return layoutManager.Renderer.ShapeManager.ListShapes(areaBounds);
        }

        public List<T> ListShapes<T>(Rect areaBounds)
        {
            return layoutManager.Renderer.ShapeManager.ListShapes(areaBounds).OfType<T>().ToList();
        }

        public ZENRITIX.CoreModules.Services.LayoutSettings LayoutSettings { get { return layoutManager.Settings; } }
        public GradientData GradientData
        {
            get
            {
                if (layoutManager.Renderer.GradientData != null)
                    return layoutManager.Renderer.GradientData;

                return GradientData.FromDefault();

            }
        }

        public Rect LayoutBounds { get { return layoutManager.Renderer.GetLayoutBounds(layoutManager.Renderer.DXFRenderer); } }

        private void BuildRenderHelpers()
        {
            bscanRenderHelper = new BScanRenderHelper();
            profileRenderHelper = new ProfileRenderHelper();
            xamlRenderHelper = new XamlRenderHelper();
            
        }

        private void BuildLayoutManager()
        {
            layoutManager = new LayoutManager(inspection, layout);
            layoutManager.Renderer.Attach(new RenderTargetToolkitHost(ToolkitWriteableBitmapHost.GraphicsDeviceService));
            layoutManager.Renderer.LoadContent();

            layoutManager.Renderer.GradientData = ZENRITIX.Core.Controls.GradientData.FromDefault();
            layoutManager.Settings.Load();
            layoutManager.Settings.HideMissingOutlines = true;
            layoutManager.Settings.InvertBackground = true;
        }

        private void BuildDXFRenderer()
        {
            if (layoutManager.Settings.DXFAttachmentId != 0)
            {
                using (AttachmentController ac = new AttachmentController())
                {
                    var attachment = ac.GetAttachment(layoutManager.Settings.DXFAttachmentId);
                    if (attachment != null)
                    {
                        layoutManager.Renderer.DXFRenderer.Scale = layoutManager.Settings.DXFScale;
                        layoutManager.Renderer.DXFRenderer.XOffset = layoutManager.Settings.DXFXOffset;
                        layoutManager.Renderer.DXFRenderer.YOffset = layoutManager.Settings.DXFYOffset;
                        layoutManager.Renderer.DXFRenderer.UnLoad();
                        layoutManager.Renderer.DXFRenderer.LoadDXF(attachment, true, true);
                    }
                }
            }
        }

        private void LoadLayout()
        {
            layoutManager.ActionManager.Execute(new LoadLayoutAction(layoutManager, loadDXF: false));
        }

        /// <summary>
        /// Sets the view to be used for rendering
        /// </summary>
        public void SetView(View view)
        {
            if (layoutManager.Renderer.ActiveView == null || layoutManager.Renderer.ActiveView.Id != view.Id)
            {
                layoutManager.Renderer.ActiveView = view;
                layoutManager.Renderer.ActiveView = view;
            }

            LoadViewConfiguration();
        }

        private void LoadViewConfiguration()
        {
            using (ConfigurationController cc = new ConfigurationController())
            {
                //gradient
                var gradientConfigurationId = layoutManager.Renderer.ActiveView.GetGradientConfigurationId();
                var gradientXml = cc.GetGlobalSettingValueOrDefault<string>(gradientConfigurationId, layout.Id, (int)ZENRITIX.Data.Model.ObjectType.Layout, "");
                GradientData gradient = GradientData.FromDefault();
                if (!string.IsNullOrWhiteSpace(gradientXml))
                {
                    gradient = GradientData.FromXml(gradientXml);
                }
                layoutManager.Renderer.GradientData = gradient;
                
                //filters
                var filterConfigurationId = layoutManager.Renderer.ActiveView.GetFilterConfigurationId();
                var filterXml = cc.GetGlobalSettingValueOrDefault<string>(filterConfigurationId, layout.Id, (int)ZENRITIX.Data.Model.ObjectType.Layout, "<filters></filters>");
                DeserializeFiltersFromXml(filterXml);
            }
        }

        private void DeserializeFiltersFromXml(string xml)
        {
            layoutManager.Renderer.FilterPipeline.Filters.Clear();
            XDocument xelement = XDocument.Parse(xml);

            var root = xelement.Root;
            foreach (var filter in xelement.Root.Descendants("filter"))
            {
                string filterName = filter.Attribute("name").Value;
                var filterService = ServiceManager.GetService<ZENRITIX.Core.Services.IFilterPipelineService>();
                ZENRITIX.Core.Graphics.Filters.Filter pipelineFilter = filterService.FindFilter(filterName);
                if (pipelineFilter != null)
                {
                    var pipelineFilterInstance = pipelineFilter.New();
                    pipelineFilterInstance.Enabled = true;
                    pipelineFilterInstance.Deserialize(filter);
                    layoutManager.Renderer.FilterPipeline.AddFilter(pipelineFilterInstance);
                }

            }
           
        }

        public FilterPipeline FilterPipeline { get { return layoutManager.Renderer.FilterPipeline; } }
        private byte[] GetGradientTextureData(IEnumerable<GradientRegion> colorRegions)
        {

            DrawingVisual dv = new DrawingVisual();
            RenderTargetBitmap rtb = new RenderTargetBitmap(2, 1024, 96, 96, PixelFormats.Default);
            using (var dc = dv.RenderOpen())
            {
                Rect bounds = new Rect(0, 0, 2, 1024);
                dc.PushClip(new System.Windows.Media.RectangleGeometry(bounds));
                foreach (var region in colorRegions)
                {
                    region.Draw(dc, bounds, false, false, false);
                }
                dc.Pop();
            }


            rtb.Render(dv);

            int stride = (int)rtb.Width * 4;
            byte[] buffer = new byte[(int)rtb.Height * stride];
            rtb.CopyPixels(buffer, stride, 0);

            return buffer;
        }

        private Point TransformPlatePointToLayoutPosition(PlateInfo plateInfo, IShape plateShape, Point point)
        {

            double width = 0, height = 0;
            switch ((PlateType)plateInfo.PlateType)
            {
                case PlateType.Rectangular:
                    width = plateInfo.RectangularPlateSizeX;
                    height = plateInfo.RectangularPlateSizeY;
                    break;
                case PlateType.Annular:
                    width = plateInfo.AnnularPlateLength;
                    height = plateInfo.AnnularPlateWidth;
                    break;
                default:
                    throw new Exception("Unsupported plate type");

            }

            if (point.X < 0 || point.Y < 0 || point.X >= width || point.Y >= height)
            {
                throw new Exception("Point is not within plate bounds");  
            }

            double actualX = point.X;
            double actualY = point.Y;

            var plateReferencePoint = (PlateReferencePoint)plateInfo.PlateReference;
            switch ((PlateType)plateInfo.PlateType)
            {
                case PlateType.Rectangular:
                    if(plateReferencePoint == PlateReferencePoint.BottomRight ||
                        plateReferencePoint == PlateReferencePoint.TopRight)
                    {
                        actualX = plateInfo.RectangularPlateSizeX - point.X;
                    }

                    if (plateReferencePoint == PlateReferencePoint.TopLeft ||
                        plateReferencePoint == PlateReferencePoint.TopRight)
                    {
                        actualY = plateInfo.RectangularPlateSizeY - point.Y;
                    }
                    break;
                case PlateType.Annular:
                    if (plateReferencePoint == PlateReferencePoint.BottomRight)
                    {
                        actualX = plateInfo.AnnularPlateLength - point.X;
                    }
                    var annularPlateShape = plateShape as AnnularPlateShape;
                    actualY = -(annularPlateShape.AnnularWidth - point.Y);
                    break;
                default:
                    throw new Exception("Unsupported plate type");
            }

            Vector2 translatedPoint = new Vector2((float)actualX, (float)actualY);
            return
                Matrix3x2.TransformPoint(
                            Matrix3x2.Rotation(-(float)(plateInfo.Rotation)) * Matrix3x2.Translation(new Vector2((float)plateInfo.PositionX, (float)plateInfo.PositionY)),
                            translatedPoint).ToPoint();
        }

        /// <summary>
        /// Gets the bounds that enclose the plate.
        /// This is a larger area than the plate size because rotation is taken into account
        /// </summary>
        public Rect GetPlateWorldBounds(PlateInfo plateInfo)
        {
            return (layoutManager.Renderer.ShapeManager.GetShapeFromEntity< IShape>(plateInfo)).WorldBounds;
        }

        private List<ScanLayoutInfo> GetScansForPlate(PlateInfo plateInfo)
        {
            if (plateInfo.GroupId == null) return null;

            using (GroupController gc = new GroupController())
            {
                //get any scans that are in the report
                var plateGroup = gc.GetGroup(plateInfo.GroupId.Value);
                var reportGroup = gc.GetGroup(plateGroup.GroupId.Value);
                var shape = layoutManager.Renderer.ShapeManager.GetShapeFromEntity<GroupShape>(reportGroup);
                var scanLayoutList = new List<ScanLayoutInfo>();
                foreach (var item in shape.GroupedItems)
                {
                    if (item is ScanLayoutInfo)
                        scanLayoutList.Add((ScanLayoutInfo)item);
                }

                return scanLayoutList;
            }
        }
        /// <summary>
        /// Returns an array of float results, indexed by measurement item
        /// Array is same structure as the items in the analysis page in the ui
        /// adding or removing items in the gui, will affect the index of the item in this array
        /// The float array is returned of a fixed size - there is always a slot in the results array
        /// for each possible measurement item, even if analysis is not being performed for that item
        /// </summary>
        public float[] AnalysePlate(ReportPlate reportPlate)
        {
            var plateShape = layoutManager.Renderer.ShapeManager.GetShapeFromEntity<IShape>(reportPlate.Plate);

            var currSize = layoutManager.Renderer.Size;
            double currZoom = layoutManager.Renderer.DisplayZoom;
            Point currCenter = layoutManager.Renderer.DisplayCenter;

            var results = layoutManager.Renderer.AnalysePlate(plateShape);

            layoutManager.Renderer.SafeResize((int)currSize.Width, (int)currSize.Height, true);

            layoutManager.Renderer.DisplayZoom = currZoom;
            layoutManager.Renderer.DisplayCenter = currCenter;

            FixEmptyResults(ref results);

            return results;
        }

        /// <summary>
        /// Returns an array of float results, indexed by measurement item
        /// Array is same structure as the items in the analysis page in the ui
        /// adding or removing items in the gui, will affect the index of the item in this array
        /// The float array is returned of a fixed size - there is always a slot in the results array
        /// for each possible measurement item, even if analysis is not being performed for that item
        /// </summary>
        public float[] AnalyseArea(ReportArea reportArea)
        {
            var shape = layoutManager.Renderer.ShapeManager.GetShapeFromEntity<IShape>(reportArea.Area);

            var currSize = layoutManager.Renderer.Size;
            double currZoom = layoutManager.Renderer.DisplayZoom;
            Point currCenter = layoutManager.Renderer.DisplayCenter;

            var results = layoutManager.Renderer.AnalyseArea(shape);

            layoutManager.Renderer.SafeResize((int)currSize.Width, (int)currSize.Height, true);

            layoutManager.Renderer.DisplayZoom = currZoom;
            layoutManager.Renderer.DisplayCenter = currCenter;

            FixEmptyResults(ref results);

            return results;
        }
        /// <summary>
        /// Returns an array of float results, indexed by measurement item
        /// Array is same structure as the items in the analysis page in the ui
        /// adding or removing items in the gui, will affect the index of the item in this array
        /// The float array is returned of a fixed size - there is always a slot in the results array
        /// for each possible measurement item, even if analysis is not being performed for that item
        /// </summary>
        public float[] AnalyseScan(ReportScan reportScan)
        {
            //this is a bit of a hack. we are usually analysing things from the gui
            //In this case we want to analyse a specific scan
            //so we populate the renderers list of scans to analyse to the single scan we
            //want to analyse, then run the analysis as normal
            //then we force it back the way it was
            layoutManager.Renderer.CustomScanList = new List<ScanLayoutInfo>();
            layoutManager.Renderer.CustomScanList.Add(reportScan.ScanLayoutInfo);

            var currSize = layoutManager.Renderer.Size;
            double currZoom = layoutManager.Renderer.DisplayZoom;
            Point currCenter = layoutManager.Renderer.DisplayCenter;

            var results = layoutManager.Renderer.AnalyseScan(reportScan.ScanLayoutInfo);

            layoutManager.Renderer.SafeResize((int)currSize.Width, (int)currSize.Height, true);

            layoutManager.Renderer.DisplayZoom = currZoom;
            layoutManager.Renderer.DisplayCenter = currCenter;

            layoutManager.Renderer.CustomScanList = null;

            FixEmptyResults(ref results);

            return results;
        }

        private void FixEmptyResults(ref float[] results)
        {
            for (int i = 0; i < results.Length; i++)
            {
                if (float.IsInfinity(results[i]) || results[i] == float.MaxValue || results[i] == float.MinValue)
                {
                    results[i] = 0;
                }
            }
        }


        public MemoryStream RenderPlateToStream(PlateInfo plateInfo, Size maxImageSize)
        {
            layoutManager.Renderer.CustomScanList = GetScansForPlate(plateInfo);

            //1. calculate the image size required for the whole plate at 100% zoom
            Size rectangularPlateSize = new Size(plateInfo.RectangularPlateSizeX, plateInfo.RectangularPlateSizeY);
            Size annularPlateSize = new Size(plateInfo.AnnularPlateLength, plateInfo.AnnularPlateWidth + 100);
            
            Size imageLayoutSize;
            switch ((PlateOrientation)plateInfo.PlateOrientation)
            {
                case PlateOrientation.Horizontal:
                    imageLayoutSize = new Size(rectangularPlateSize.Width, rectangularPlateSize.Height);
                    break;
                case PlateOrientation.Vertical:
                    imageLayoutSize = new Size(rectangularPlateSize.Height, rectangularPlateSize.Width);
                    break;
                case PlateOrientation.Annular:
                    imageLayoutSize = new Size(annularPlateSize.Width, annularPlateSize.Height);
                    break;
                default:
                    throw new Exception("Invalid plate orientation");
            }

            var scanList = GetScansForPlate(plateInfo);

            //2. Create a render target to this size that can fit within the maximum image size (zooming as we go)
            double zoomLevel = 1.0;
            Size imageSize = RenderUtils.CalculateImageSize(new Rect(imageLayoutSize), maxImageSize, out zoomLevel);


            //3. Display the plate centered, at the appropriate zoom on the layout
            //does it make more sense for the renderer to have a property for centering on a plate?
            //right now we are translating into layout view coords ourselves
            IShape plateShape = layoutManager.Renderer.ShapeManager.GetShapeFromEntity<IShape>(plateInfo);
            Point pointOnPlate;
            switch ((PlateType)plateInfo.PlateType)
            {
                case PlateType.Rectangular:
                    pointOnPlate = new Point(rectangularPlateSize.Width / 2.0, rectangularPlateSize.Height / 2.0);
                    break;
                case PlateType.Annular:
                    pointOnPlate = new Point(annularPlateSize.Width / 2.0, annularPlateSize.Height / 2.0);
                    break;
                default:
                    throw new Exception("Unsupported plate type");
            }

            Point pointInLayout = TransformPlatePointToLayoutPosition(plateInfo, plateShape, pointOnPlate);

            layoutManager.Renderer.SafeResize((int)imageSize.Width, (int)imageSize.Height, false);
            layoutManager.Renderer.DisplayZoom = 1.0 / zoomLevel;
            layoutManager.Renderer.DisplayCenter = pointInLayout.InvertY();
            layoutManager.Renderer.Wireframe = false;

            Vector2 pv = pointInLayout.InvertY().ToVector2();
            
            double halfPI = Math.PI / 2;
            float angleRadians = (float)(plateInfo.Rotation);
            if(plateInfo.PlateOrientation == 2 /* Vertical*/)
            {
                angleRadians = angleRadians + (float)halfPI;
            }

            var rotationMatrix = Matrix3x2.Translation(-pv.X, -pv.Y)
                        * Matrix3x2.Rotation(-angleRadians)
                        * Matrix3x2.Translation(pv.X, pv.Y);

            var orthographicMatrix =
                SharpDX.Matrix.Translation(-pv.X, pv.Y, 0.0f)
                    * SharpDX.Matrix.RotationZ(angleRadians)
                    * SharpDX.Matrix.Translation(pv.X, -pv.Y, 0.0f);

            //4. Use this to perform the scan - using a world size limited to the bounds of the plate
            var plateWorldBounds = GetPlateWorldBounds(plateInfo);
            RenderTarget2D renderTarget = layoutManager.Renderer.CreateRenderTarget((int)imageSize.Width, (int)imageSize.Height);
            layoutManager.Renderer.Render(plateWorldBounds, renderTarget, rotationMatrix, orthographicMatrix, enableNonAsync: true);

            //5. Save the rendered image to a stream
            MemoryStream memoryStream = new MemoryStream();
            renderTarget.Save(memoryStream, ImageFileType.Png);
            renderTarget.Dispose();
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            layoutManager.Renderer.CustomScanList = null;
            return memoryStream;
        }

        public MemoryStream RenderScanToStream(View view, Scan scan, Size maxImageSize)
        {
            double widthinMM = scan.Width + 2; //width including label
            double heightInMM = scan.Height + 2; //heigth including label

            //we need to convert to a rotated, zoomed to fit image
            //to perform same rotation/position/labelling any other image
            //get center and rotation
            var slInfo = layoutManager.Renderer.ScanManager.GetScanLayoutInfoByScanID(scan.Id);
            Vector2 originPlate = new Vector2((float)slInfo.PositionX, (float)slInfo.PositionY);
            float rotation = (float)slInfo.Rotation + (float)(Math.PI / 2);
            if (slInfo.SourceType == Scan.ImageSource)
            {
                // we need to handle rotation of images as they seem to be rotated for some reason
                widthinMM = slInfo.ScaleY;
                heightInMM = slInfo.ScaleX;
                rotation = (float)slInfo.Rotation;
            }

            Size imageLayoutSize = new Size(widthinMM, heightInMM);

            //2. Create a render target to this size that can fit within the maximum image size (zooming as we go)
            double zoomLevel = 1.0;
            Size imageSize = RenderUtils.CalculateImageSize(new Rect(imageLayoutSize), maxImageSize, out zoomLevel);


            //3. Display the scan centered, at the appropriate zoom on the layout
            //does it make more sense for the renderer to have a property for centering on a Scan?
            //right now we are translating into layout view coords ourselves

            layoutManager.Renderer.SafeResize((int)imageSize.Height, (int)imageSize.Width, false);
            layoutManager.Renderer.DisplayZoom = 1.0 / zoomLevel;
            layoutManager.Renderer.DisplayCenter = new Point(originPlate.X, originPlate.Y);
            layoutManager.Renderer.Wireframe = false;

            //make sure we only render the scan we are interested in
            List<ScanLayoutInfo> customScanList = new List<ScanLayoutInfo>();
            customScanList.Add(slInfo);
            layoutManager.Renderer.CustomScanList = customScanList;
            bool hideLabels = layoutManager.Settings.HideLabels;
            layoutManager.Settings.HideLabels = true;

            var rotationMatrix = Matrix3x2.Translation(-originPlate.X, -originPlate.Y)
                       * Matrix3x2.Rotation(-rotation)
                       * Matrix3x2.Translation(originPlate.X, originPlate.Y);

            var orthographicMatrix =
                SharpDX.Matrix.Translation(-originPlate.X, originPlate.Y, 0.0f)
                    * SharpDX.Matrix.RotationZ(rotation)
                    * SharpDX.Matrix.Translation(originPlate.X, -originPlate.Y, 0.0f);

            //4. Use this to perform the scan - using a world size limited to the bounds of the Scan

            RenderTarget2D renderTarget = layoutManager.Renderer.CreateRenderTarget((int)imageSize.Height, (int)imageSize.Width);
            layoutManager.Renderer.Render(slInfo.WorldBounds, renderTarget, rotationMatrix, orthographicMatrix, enableNonAsync: true);
            layoutManager.Renderer.CustomScanList = null;
            layoutManager.Settings.HideLabels = hideLabels;

            //5. Save the rendered image to a stream
            MemoryStream memoryStream = new MemoryStream();
            renderTarget.Save(memoryStream, ImageFileType.Png);
            renderTarget.Dispose();
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            return memoryStream;
        }

        /// <summary>
        /// Gets the measurement of a point in the layout
        /// </summary>
        public float GetMeasurement(Point position)
        {
            return layoutManager.Renderer.GetMeasurement(position);
        }

        public MemoryStream RenderAreaToStream(View view, Rect area, Size maxImageSize, bool wireFrame = false, List<ScanLayoutInfo> customScanList = null, Point? markerPosition = null)
        {
            //2. Create a render target to the same size (at 100% zoom)
            //That can fit within the maximum image size
            double zoomLevel = 1.0;
            Size imageSize = RenderUtils.CalculateImageSize(area, maxImageSize, out zoomLevel);
            var renderTarget = RenderTarget2D.New(layoutManager.Renderer.GraphicsDevice, (int)imageSize.Width, (int)imageSize.Height, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm, TextureFlags.RenderTarget | TextureFlags.ShaderResource, 1);

            //3. Position the list of rendered shapes so they appear in exactly the right place for this overlay image
            //assumes there is a layout renderer running behind this overlay, rendering the shapes using the layout view properties
            layoutManager.Renderer.ActiveView = view;
            layoutManager.Renderer.SafeResize((int)imageSize.Width, (int)imageSize.Height);
            layoutManager.Renderer.DisplayCenter = area.GetCenter().InvertY();
            layoutManager.Renderer.DisplayZoom = (1.0 / zoomLevel);
            layoutManager.Renderer.Wireframe = wireFrame;
            layoutManager.Renderer.CustomScanList = customScanList;


            bool trackGradient = false;
            if (markerPosition != null)
            {
                //マーカーが存在する場合、Shapeとして追加する
                this.layoutManager.Renderer.DesignShape =
                    new EllipseGeometryShape(this.layoutManager) { FillColor = SharpDX.Color.Red, RadiusX = 30.0 / zoomLevel, RadiusY = 30.0 / zoomLevel, Position = new Vector2((float)markerPosition.Value.X, (float)markerPosition.Value.Y) };
                this.layoutManager.Renderer.DesignShape.Build();
            }

            layoutManager.Renderer.Render(area, renderTarget, 0, Vector2.Zero, enableNonAsync: true);
            
            layoutManager.Renderer.DesignShape = null;
            
            //5. Save the rendered image to a stream
            MemoryStream memoryStream = new MemoryStream();
            renderTarget.Save(memoryStream, ImageFileType.Png);
            renderTarget.Dispose();
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            return memoryStream;

        }

        public MemoryStream RenderRulerToStream(Rect bounds, Size size, Orientation orientation, MeasurementUnit measurementUnit, string overrideUnitName = null, bool invertValues = false, bool invertOrientation=false)
        {

            var overriddenUnitName = overrideUnitName == null ? measurementUnit.SmallUnitName : overrideUnitName;

            return xamlRenderHelper.RenderRuler((int)size.Width, (int)size.Height, bounds, orientation, measurementUnit, invertOrientation, invertValues, overriddenUnitName);
        }

        public ViewLayer GetViewLayerForScanAtPoint(View view, Point point)
        {
            //get the highest priority scan *in the report* at this point
            float v;
            Point p;
            var scan = layoutManager.Renderer.ScanManager.GetPrimaryScanAtPoint(point.X, point.Y, Graphics.BlendMode.Minimum, out v, out p);

            //get the view layer for this scan
            ViewLayer viewLayer;
            if (scan != null)
            {
                using (LayoutController lc = new LayoutController())
                {
                    viewLayer = lc.GetViewLayer(view.Id, scan.ScanGroupId);
                }
            }
            else
            {
                return null;
            }

            return viewLayer;
        }

        public MemoryStream RenderAScanToStream(View view, Marker ascanMarker, out AScanInfo ascanInfo, out List<GateInfo> gates, out float sampleRate, out float materialVelocity, out GateMeasurementInfo gateMeasurementInfo)
        {
            using (ScanController sc = new ScanController())
            {
                sampleRate = 0;
                materialVelocity = 0;

                //get the ascan at this point
                float value;
                Point position;
                var scanLayoutInfo = layoutManager.Renderer.ScanManager.GetPrimaryScanAtPoint(ascanMarker.X, ascanMarker.Y, Graphics.BlendMode.Minimum, out value, out position);
                if (scanLayoutInfo != null)
                {

                    //get the scan from the database, which will contain the ascanid
                    var scan = sc.GetScan(scanLayoutInfo.ScanId);
                    if (scan.AScanId == null)
                    {
                        ascanInfo = null;
                        gates = null;
                        gateMeasurementInfo = null;
                        return null;
                    }

                    Milabex.DSP.UT.IAScanDataReader ascanReader = ZENRITIX.CoreModules.Utils.AScanHelper.GetDataReader(scan.DeviceId.Value);

                    string path = ServiceManager.GetService<IFileManagerService>().GetAScanPath(scan);

                    ascanReader.OpenAScanFile(path);

                    ascanInfo = new AScanInfo()
                    {
                        AScanId = scan.AScanId,
                        InspectionId = scan.InspectionId,
                        DeviceId = scan.DeviceId,
                        DataWidth = ascanReader.AScanDataHeader.DataDimensionSizes[0],
                        DataHeight = ascanReader.AScanDataHeader.DataDimensionSizes[1],
                        DataPosition = position
                    };

                    return xamlRenderHelper.RenderAScan(REPORT_ASCAN_WIDTH, REPORT_ASCAN_HEIGHT, ref ascanInfo, layoutManager.MeasurementUnit, view, scan, path, ascanReader, out gates, out sampleRate, out materialVelocity, out gateMeasurementInfo);
                }

                ascanInfo = null;
                gates = null;
                gateMeasurementInfo = null;
                return null;
            }
        }

        public MemoryStream RenderProfileToStream(View view, BScan bscan, out BScanInfo bscanInfo)
        {
            return RenderProfileToStream(view, bscan, new Size(1200, 80), out bscanInfo);
        }
        public MemoryStream RenderBScanToStream(View view, BScan bscan, out BScanInfo bscanInfo)
        {
            return RenderBScanToStream(view, bscan, new Size(1200, 100), out bscanInfo);
        }

        public MemoryStream RenderProfileToStream(View view, BScan bscan, Size size, out BScanInfo bscanInfo)
        {
            bscanInfo = new BScanInfo();
            Vector2 pointA = new Vector2((float)bscan.StartX, (float)bscan.StartY);
            Vector2 pointB = new Vector2((float)bscan.EndX, (float)bscan.EndY);
            bscanInfo.Width = (pointB - pointA).Length();

            bscanInfo.MinHeight = layoutManager.Renderer.GradientData.LowerBound;
            bscanInfo.MaxHeight = layoutManager.Renderer.GradientData.UpperBound;

            var texture = profileRenderHelper.GenerateTexture(size.Height, bscan, layoutManager.Renderer, returnClone: false);
            var renderTarget = RenderTarget2D.New(layoutManager.Renderer.GraphicsDevice, (int)size.Width, (int)size.Height, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm, TextureFlags.RenderTarget | TextureFlags.ShaderResource, 1);
            layoutManager.Renderer.GraphicsDevice.SetRenderTargets(renderTarget);
            layoutManager.Renderer.GraphicsDevice.Clear(SharpDX.Color.Transparent);
            layoutManager.Renderer.QuadRenderer.Draw(texture);

            //5. Save the rendered image to a stream
            MemoryStream memoryStream = new MemoryStream();
            texture.Save(memoryStream, ImageFileType.Png);
            renderTarget.Dispose();
            texture.Dispose();
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            return memoryStream;
        }

        public MemoryStream RenderBScanToStream(View view, BScan bscan, Size size, out BScanInfo bscanInfo)
        {
            bscanInfo = new BScanInfo();
            Vector2 pointA = new Vector2((float)bscan.StartX, (float)bscan.StartY);
            Vector2 pointB = new Vector2((float)bscan.EndX, (float)bscan.EndY);
            bscanInfo.Width = (pointB - pointA).Length();


            var primaryScanList = bscanRenderHelper.GeneratePrimaryScanList(bscan, layoutManager.Renderer);
            var scanResults = bscanRenderHelper.RegenerateBitmapData(
                bscan,
                primaryScanList);


            var sampleRateInHertz = SampleRate.ToHz(scanResults.SampleRate);

            bscanInfo.Time = scanResults.BitmapHeight / sampleRateInHertz;

            var texture = bscanRenderHelper.GenerateTexture(
                    layoutManager.Renderer,
                    scanResults.BitmapWidth,
                    scanResults.BitmapHeight,
                    scanResults.BitmapData);



            var renderTarget = RenderTarget2D.New(layoutManager.Renderer.GraphicsDevice, (int)size.Width, (int)size.Height, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm, TextureFlags.RenderTarget | TextureFlags.ShaderResource, 1);
            layoutManager.Renderer.GraphicsDevice.SetRenderTargets(renderTarget);
            layoutManager.Renderer.GraphicsDevice.Clear(SharpDX.Color.Transparent);
            layoutManager.Renderer.QuadRenderer.Draw(texture);

            //6. Save the rendered image to a stream
            MemoryStream memoryStream = new MemoryStream();
            renderTarget.Save(memoryStream, ImageFileType.Png);
            renderTarget.Dispose();
            texture.Dispose();
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            return memoryStream;


        }



        public MemoryStream RenderGradientToStream(GradientData gradientData, MeasurementUnit measurementUnit, Size size)
        {
            return xamlRenderHelper.RenderGradient(gradientData, (int)size.Width, (int)size.Height, measurementUnit);
        }

        /// <summary>
        /// Renders the DXF overlaying the selected area
        /// </summary>
        public BitmapSource RenderDXF(View view, Rect area, Size imageSize)
        {
            return layoutManager.Renderer.DXFRenderer.RenderAreaForReport(area, (int)imageSize.Width, (int)imageSize.Height);
        }

        public BitmapSource CreateBitMapSourceFromStream(System.IO.Stream stream)
        {
            BitmapImage bi = new BitmapImage();

            bi.BeginInit();
            bi.StreamSource = stream;
            bi.EndInit();
            return bi;
        }

        public MemoryStream MergeBitmaps(BitmapSource background, BitmapSource foreground, Size imageSize)
        {
            DrawingVisual dv = new DrawingVisual();
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)imageSize.Width, (int)imageSize.Height, 96, 96, PixelFormats.Pbgra32);

            RenderOptions.SetBitmapScalingMode(rtb, BitmapScalingMode.HighQuality);
            RenderOptions.SetEdgeMode(rtb, EdgeMode.Aliased);
            using (DrawingContext dc = dv.RenderOpen())
            {
                System.Windows.Rect rect = new System.Windows.Rect(0, 0, imageSize.Width, imageSize.Height);
                dc.DrawImage(background, rect);

                System.Windows.Rect rect2 = new System.Windows.Rect(imageSize.Width / 2 - foreground.PixelWidth / 2, imageSize.Height / 2 - foreground.PixelHeight / 2, foreground.PixelWidth, foreground.PixelHeight);
                dc.DrawImage(foreground, rect2);

                dc.Close();
            }

            rtb.Render(dv);

            MemoryStream ms = new MemoryStream();
            var pen = new PngBitmapEncoder();
            pen.Frames.Add(BitmapFrame.Create(rtb));
            pen.Save(ms);
            return ms;
        }
    }
}
