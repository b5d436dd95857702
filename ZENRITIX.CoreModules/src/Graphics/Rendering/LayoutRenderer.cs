/*
 * Renders an inspection layout on the GPU and samples it as numbers. Scan data is composited and
 * filtered into a texture, then layered with images, Direct2D vector shapes, the selection and an
 * optional thickness preview onto a target. The same pipeline is reused off screen to read back
 * float pixels for point measurements and area, scan and plate statistics. DisplayZoom and
 * DisplayCenter are shared view state: their setters forward to the compositors, and the analysis
 * methods overwrite them. LoadContent must run before any rendering, resizing or analysis, because
 * the compositors, pipeline and surface are created there.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.Core;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Extensions;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.Graphics.Framework;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Model.Colors;
using ZENRITIX.VectorMath;
using Milabex.Core;
using Milabex.Graphics.Direct2D.DirectWrite;
using Milabex.Collections;
using Milabex.Graphics.Direct2D;
using Milabex.Graphics.DirectX;
using Milabex.WPF;
using Milabex.WPF.Controls;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.CoreModules.Graphics.Scans;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Color = SharpDX.Color;
using Color4 = SharpDX.Color4;
using Matrix = SharpDX.Matrix;
using SpriteBatch = SharpDX.Toolkit.Graphics.SpriteBatch;
using ZENRITIX.CoreModules.Graphics.Scans.Items;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Holds the view state and the GPU helpers. Draws and analyses through them, and forwards
    /// shape and scan add and remove calls to the managers and the layout selection.
    /// </summary>
    public class LayoutRenderer : BaseRenderer
    {
        /// <summary>
        /// Largest chunk side, in pixels, that ChunkAnalyseArea renders at once when it splits a
        /// large analysis region.
        /// </summary>
        private const int MAX_CHUNK_SIZE = 4096;

        public MipRenderer MipRenderer { get; private set; }
        public ZipWriter ZipWriter { get; private set; }

        public bool Hide0Values { get; set; } = true;

        SpriteBatch spriteBatch;
        public event EventHandler Loaded;
        /// <summary>
        /// When true, Render skips scan compositing, filtering and both image passes, so only the
        /// shape passes reach the target.
        /// </summary>
        public bool Wireframe { get; set; }
        public AScanLocationShape AscanLocationShape { get; private set; }
        /// <summary>
        /// Creates the CPU-side managers and the EmptyView placeholder. GPU objects are left for
        /// LoadContent. layoutManager is assigned first because the managers and the AScan location
        /// shape are built from it.
        /// </summary>
        public LayoutRenderer(LayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
            ShapeManager = new ShapeManager();
            ScanManager = new ScanManager(this.layoutManager);
            GridManager = new GridManager();
            DXFRenderer = new DXFRenderer(this.layoutManager);
            EmptyView = new View() { Name = TranslationManager.Instance.Translate("Empty_view_name"), CompositionMode = 0, 
            LayoutId = this.layoutManager.Layout.Id,
            ViewLayers = new List<ViewLayer>()};

            AscanLocationShape = new AScanLocationShape(this.layoutManager); 

        }
        /// <summary>
        /// Assigning a point swaps the on-screen origin marker. Any previous marker goes through
        /// RemoveShape, so it also leaves the selection. (0,0) means "no custom origin", so no new
        /// marker is added.
        /// </summary>
        public System.Windows.Point CustomOrigin
        {
            get { return customOrigin; }
            set
            {
                customOrigin = value;

                if (customOriginShape != null)
                {
                    RemoveShape(customOriginShape);
                }

                if (customOrigin.X == 0 && customOrigin.Y == 0)
                {
                    customOriginShape = null;
                    return;
                }

                customOriginShape = new CustomOriginShape(customOrigin, layoutManager);
                AddShape(customOriginShape);
            }
        }
        /// <summary>
        /// The view's CompositionMode is cast to the compositor's BlendMode. This only happens if
        /// ScanCompositor already exists at the time of assignment, and LoadContent does not copy
        /// it across.
        /// </summary>
        public View ActiveView
        {
            get
            {
                return activeView;
            }
            set
            {
                activeView = value;
                if (ScanCompositor != null && ActiveView != null)
                {
                    ScanCompositor.BlendMode = (BlendMode)ActiveView.CompositionMode;
                }
            }
        }
        public View EmptyView { get; private set; }

        /// <summary>
        /// True when there is no view or when the active view equals the EmptyView placeholder.
        /// Callers can use it to tell a real view from the default.
        /// </summary>
        public bool IsEmptyView()
        {
            if (ActiveView == null)
                return true;

            if (ActiveView == EmptyView)
                return true;

            return false;
        }
        double displayZoom = 1;
        /// <summary>
        /// Layout units per screen pixel. Render scales by 1/DisplayZoom, so with DisplayZoom 2 an
        /// 800 px wide surface shows 1600 units. Fixed-size shapes are rescaled and both
        /// compositors get the value.
        /// </summary>
        public double DisplayZoom
        {
            get { return displayZoom; }
            set
            {
                displayZoom = value;

                ShapeManager.UpdateFixedShapes(displayZoom);

                if (ScanCompositor != null) ScanCompositor.DisplayZoom = value;
                if (ImageCompositor != null) ImageCompositor.DisplayZoom = value;
            }
        }
        /// <summary>
        /// Stored with Y already negated relative to layout space: callers pass point.InvertY(),
        /// and GetVisibleBounds and GetWorldPosition negate it back. The value is forwarded to both
        /// compositors.
        /// </summary>
        public System.Windows.Point DisplayCenter
        {
            get
            {
                return displayCenter;
            }
            set
            {
                displayCenter = value;
                if (ScanCompositor != null) ScanCompositor.DisplayCenter = value;
                if (ImageCompositor != null) ImageCompositor.DisplayCenter = value;
            }
        }
        /// <summary>
        /// Forwarded to the compositor and filter pipeline when they exist. LoadContent also copies
        /// it into them when it creates them, so it may be set before loading.
        /// </summary>
        public GradientData GradientData
        {
            get { return gradientData; }
            set
            {
                gradientData = value;
                if (ScanCompositor != null) ScanCompositor.GradientData = gradientData;
                if (FilterPipeline != null) FilterPipeline.GradientData = gradientData;
            }
        }
        public ScanCompositor ScanCompositor { get; set; }
        public ModificationRenderer ModificationRenderer { get; set; }
        public ImageCompositor ImageCompositor { get; set; }
        public FilterPipeline FilterPipeline { get; set; }
        public QuadRenderer QuadRenderer { get; set; }
        public Direct2DSurface Direct2DSurface { get; set; }
        public DXFRenderer DXFRenderer { get; set; }
        public ShapeManager ShapeManager { get; private set; }
        /// <summary>
        /// An extra shape drawn in the front pass after the other front shapes and before the top
        /// layer. It is not taken from ShapeManager.
        /// </summary>
        public IShape DesignShape { get; set; }
        public GridManager GridManager { get; private set; }


        /// <summary>
        /// Picks the clear colour in Render (transparent white instead of transparent black) and is
        /// passed to every shape draw.
        /// </summary>
        public bool InvertBackground { get; set; }
        public ScanManager ScanManager { get; set; }

        private System.Windows.Point customOrigin;
        private CustomOriginShape customOriginShape;
        private View activeView;
        private System.Windows.Point displayCenter;
        private GradientData gradientData;
        /// <summary>
        /// The last thickness texture built by RenderThicknessTexture. While it is non-null, Render
        /// draws it as a 300x200 preview in the top-left corner.
        /// </summary>
        private RenderTarget2D thicknessTexture;
        /// <summary>
        /// A 1x1 white texture that Render stretches and tints black as the backdrop of the
        /// thickness preview.
        /// </summary>
        private Texture2D backgroundTexture;

        LayoutManager layoutManager;
        private bool contentLoaded;

        /// <summary>
        /// Runs only once, guarded by contentLoaded. Surfaces start at 1x1 and get their real size
        /// from Resize or SafeResize. Loaded fires before the background texture, MipRenderer and
        /// ZipWriter are created, so handlers can rely only on the objects built above that point.
        /// </summary>
        public override void LoadContent()
        {
            if (!contentLoaded)
            {
                int width = 1;
                int height = 1;

                QuadRenderer = new QuadRenderer(GraphicsDevice, Content);

                ScanCompositor = new ScanCompositor(GraphicsDevice, layoutManager.Inspection, Content, width, height, true);
                ScanCompositor.GradientData = this.GradientData;
                ModificationRenderer = new ModificationRenderer(GraphicsDevice, Content);

                ImageCompositor = new ImageCompositor(GraphicsDevice, layoutManager.Inspection, Content, width, height, true);

                FilterPipeline = new FilterPipeline(GraphicsDevice, Content, width, height);
                FilterPipeline.GradientData = this.GradientData;
                Direct2DSurface = new Direct2DSurface(GraphicsDevice, Content, width, height);
                spriteBatch = new SpriteBatch(GraphicsDevice);

                if (Loaded != null) { Loaded(this, EventArgs.Empty); }

                backgroundTexture = Texture2D.New(GraphicsDevice, 1, 1, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm, TextureFlags.ShaderResource);
                backgroundTexture.SetData(new Color[] { Color.White });

                MipRenderer = new MipRenderer(GraphicsDevice, Content);
                ZipWriter = new ZipWriter(GraphicsDevice);

                
                contentLoaded = true;
            }
        }

        /// <summary>
        /// Fits the DXF overlay to the current visible world rectangle and redraws it into its own
        /// render target. Nothing happens until ScanCompositor exists.
        /// </summary>
        public void RenderDXF()
        {

            if (ScanCompositor != null && DXFRenderer != null)
            {
                Rect visibleBounds = GetVisibleBounds();
                DXFRenderer.DisplayBounds = visibleBounds;
                DXFRenderer.BuildRenderTarget();
                DXFRenderer.Draw();
            }
        }
        /// <summary>
        /// Does work only when the size differs from the compositor's. It resizes every surface,
        /// redraws the DXF for the new bounds, rebuilds shapes and publishes a
        /// LayoutSettingChangedEvent tagged "DXFBitmap" so listeners refresh that bitmap.
        /// </summary>
        public override void Resize(int width, int height)
        {
            if (ScanCompositor.Width != width || ScanCompositor.Height != height)
            {
                if (ScanCompositor != null)
                {
                    ScanCompositor.Resize(width, height);
                }
                if (ImageCompositor != null)
                {
                    ImageCompositor.Resize(width, height);
                }
                if (FilterPipeline != null)
                {
                    FilterPipeline.Resize(width, height);
                }
                if (Direct2DSurface != null)
                {
                    Direct2DSurface.Resize(width, height);
                }

                RenderDXF();

                if (ShapeManager != null)
                    ShapeManager.RebuildShapes();

                // The event goes out only when a resize actually happened, not on every call.
                ServiceManager.GetService<IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(layoutManager.Layout, "DXFBitmap")); 
            }
        }

        /// <summary>
        /// A lighter resize for off-screen work. The compositor and filter pipeline always follow
        /// the new size; with analysisMode the image compositor and Direct2D surface keep theirs.
        /// It does not redraw the DXF, rebuild shapes or publish an event. Instead it clears and
        /// flushes the device state.
        /// </summary>
        public void SafeResize(int width, int height, bool analysisMode = false)
        {

            if (ScanCompositor.Width != width || ScanCompositor.Height != height)
            {
                if (ScanCompositor != null)
                {
                    ScanCompositor.Resize(width, height);
                }

                if (FilterPipeline != null)
                {
                    FilterPipeline.Resize(width, height);
                }

                if (analysisMode == false)
                {
                    if (ImageCompositor != null)
                    {
                        ImageCompositor.Resize(width, height);
                    }

                    if (Direct2DSurface != null)
                    {
                        Direct2DSurface.Resize(width, height);
                    }
                }

                GraphicsDevice.ClearState();
                GraphicsDevice.Flush();
            }
        }


        /// <summary>
        /// Pixel size of the scan compositor, which works as the viewport size. Reading it before
        /// LoadContent throws, because ScanCompositor is still null.
        /// </summary>
        public Size Size
        {
            get
            {
                return new Size(ScanCompositor.Width, ScanCompositor.Height);
            }
        }

        /// <summary>
        /// Computes the world rectangle shown on screen. Example: with an 800x600 compositor,
        /// DisplayZoom 2 and DisplayCenter (100, 50), the extent is 1600x1200 and the rect starts
        /// at (-700, -650). Before LoadContent it returns Rect.Empty.
        /// </summary>
        public Rect GetVisibleBounds()
        {
            if (ScanCompositor == null)
                return Rect.Empty;

            // This is pixels per layout unit, so dividing the pixel size by it gives the extent in
            // layout units.
            double width = 1.0d / DisplayZoom;

            double x = (double)ScanCompositor.Width / width;
            double y = (double)ScanCompositor.Height / width;

            // The top edge is negated because DisplayCenter holds Y inverted.
            return new Rect(displayCenter.X - (x / 2), -(displayCenter.Y + (y / 2)), x, y);
        }

        /// <summary>
        /// Union of shape, scan and DXF extents. It starts from Rect.Empty, which Union treats as
        /// nothing, so empty parts add no area. The caller may pass another DXF renderer to measure
        /// instead of this one.
        /// </summary>
        public Rect GetLayoutBounds(DXFRenderer externalDXFRenderer = null)
        {
            Rect shapeBounds = ShapeManager.GetShapeBounds();
            Rect scanBounds = ScanManager.GetScanBounds();
            Rect dxfBounds = Rect.Empty;

            if (externalDXFRenderer == null)
            {
                dxfBounds = DXFRenderer.GetDxfBounds();
            }
            else
            {
                dxfBounds = externalDXFRenderer.GetDxfBounds();
            }

            Rect bounds = Rect.Empty;
            bounds.Union(shapeBounds);
            bounds.Union(scanBounds);
            bounds.Union(dxfBounds);

            return bounds;
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// On-screen draw with no global rotation and with the non-async flag off.
        /// </summary>
        public override void Draw(RenderTarget2D renderTarget)
        {
            Rect visibleBounds = GetVisibleBounds();
            Render(visibleBounds, renderTarget, 0, Vector2.Zero, false);
        }
        /// <summary>
        /// Rendering needs a gradient, the quad renderer, the scan compositor and an active view.
        /// Every render and data path returns early when any of them is missing.
        /// </summary>
        public bool IsSafeToRender()
        {
            if (GradientData == null || QuadRenderer == null ||
                     ScanCompositor == null ||
                     ActiveView == null)
                return false;

            return true;

        }

        /// <summary>
        /// Samples the layout value at one world point. It renders a 1x1 unit box around the point
        /// with zoom 0.01 and the Y-inverted point as centre, then takes the first float.
        /// float.MaxValue or float.MinValue comes back as 0. If rendering is not yet possible,
        /// RenderData returns null and indexing it throws.
        /// </summary>
        public float GetMeasurement(System.Windows.Point point)
        {
            Rect renderBounds = new Rect(new System.Windows.Point(point.X - 0.5d, point.Y - 0.5d), new System.Windows.Size(1.0d, 1.0d));
    
            float[] results = RenderData(renderBounds, SharpDX.Matrix.Identity, true, 0.01f, point.InvertY());

            float x = results[0];

            if (x == float.MaxValue || x == float.MinValue)
                x = 0;

            return x;
        }

        /// <summary>
        /// Reads back filtered scan values for a world rectangle. If a target size is given, zoom
        /// is chosen so the larger side fits it. Example: a 2000x1000 rect with target 500x500
        /// gives scale 0.25 and zoom 4. Without a target, zoom stays 1 and one pixel equals one
        /// layout unit.
        /// </summary>
        public float[] RenderData(Rect renderBounds, bool applyFilters, System.Windows.Size? targetSize = null)
        {
            double zoom = 1.0d;

            if (targetSize != null)
            {
                if (renderBounds.Size != targetSize)
                {
                    double biggestDimension = Math.Max(renderBounds.Width, renderBounds.Height);
                    double scale = Math.Max(targetSize.Value.Width, targetSize.Value.Height) / biggestDimension;
                    zoom = 1.0d / scale;
                }
            }
            // The centre is passed Y-inverted to match DisplayCenter's convention.
            return RenderData(renderBounds, SharpDX.Matrix.Identity, applyFilters, zoom, renderBounds.GetCenter().InvertY(), targetSize);
        }

        /// <summary>
        /// Renders only C-scan data and modifications into resized compositor and pipeline
        /// surfaces, then copies the filtered result to a float array with one value per pixel, row
        /// by row. It returns null when rendering is not possible. The compositor size, zoom and
        /// centre are saved first and restored before returning, so the on-screen view is unchanged
        /// afterwards.
        /// </summary>
        public float[] RenderData(Rect renderBounds, Matrix d3dTransform, bool applyFilters, double displayZoom, System.Windows.Point displayCenter, System.Windows.Size? targetSize = null)
        {
            // Runs under the shared render lock so no other render on this device can interleave
            // while the surfaces are temporarily resized.
            lock (ToolkitWriteableBitmapHost.RenderLock)
            {

                if (!IsSafeToRender())
                    return null;

                List<ScanLayoutInfo> visibleScanList = ScanManager.ListScans(renderBounds);
                List<IShape> visibleShapes = ShapeManager.ListShapes(renderBounds);

                if (targetSize == null)
                    targetSize = renderBounds.Size;

                //Store current size and display settings
                Size size = new Size(ScanCompositor.Width, ScanCompositor.Height);              
                // Resized to the target so each output pixel maps to one element of the returned
                // array.
                ScanCompositor.Resize((int)targetSize.Value.Width, (int)targetSize.Value.Height);
                FilterPipeline.Resize((int)targetSize.Value.Width, (int)targetSize.Value.Height);

                System.Windows.Point oldDisplayCenter = ScanCompositor.DisplayCenter;
                double oldDisplayZoom = ScanCompositor.DisplayZoom;

                ScanCompositor.DisplayZoom = displayZoom;
                ScanCompositor.DisplayCenter = displayCenter;

                ScanCompositor.Begin();
                foreach (ScanLayoutInfo scanLayoutInfo in visibleScanList)
                {
                    // Only "CSCAN" sources carry data values. Image sources are ignored on this
                    // path.
                    if (scanLayoutInfo.SourceType == "CSCAN")
                    {
                        ScanCompositor.Draw(scanLayoutInfo, ActiveView, d3dTransform, true, true, true);
                    }
                }
                ScanCompositor.End();


                if (!layoutManager.Settings.HideModifications)
                {
                    ModificationRenderer.Begin(ScanCompositor.Camera, ScanCompositor.CompositeTexture);
                    foreach (IShape shape in visibleShapes)
                    {
                        if (shape is ModificationShape)
                        {
                            var modShape = shape as ModificationShape;
                            // A modification is drawn only for the view it belongs to.
                            if (ActiveView.Id == modShape.Modification.ViewId)
                            {
                                ModificationRenderer.Draw(modShape, ActiveView, d3dTransform, displayCenter, displayZoom, 100f);
                            }
                        }
                    }
                    ModificationRenderer.End();
                }

               

                FilterPipeline.Process(ScanCompositor.CompositeTexture, true);
                RenderTarget2D outputTexture = FilterPipeline.OutputTexture;

                // The array length is the output texture's pixel count, which equals the target
                // size set above.
                float[] renderData = new float[outputTexture.Width * outputTexture.Height];
                outputTexture.GetData<float>(renderData);

                //Reset current size and compositor values
                ScanCompositor.Resize((int)size.Width, (int)size.Height);
                FilterPipeline.Resize((int)size.Width, (int)size.Height);
                ScanCompositor.DisplayCenter = oldDisplayCenter;
                ScanCompositor.DisplayZoom = oldDisplayZoom;

                return renderData;
            }
        }
        public List<ScanLayoutInfo> CustomScanList { get; set; }      
        /// <summary>
        /// Renders the thickness map at full compositor size with the same view transform as the
        /// scans, and hands it to the filter pipeline. The field is kept so Render can also show it
        /// as a preview.
        /// </summary>
        void RenderThicknessTexture(SharpDX.Matrix3x2 viewTransform, List<IShape> visibleShapes)
        {
            thicknessTexture = ThicknessRenderer.RenderThicknessTexture(new Rect(0, 0, ScanCompositor.Width, ScanCompositor.Height),
                viewTransform,
                DisplayZoom,
                GraphicsDevice, Direct2DSurface, QuadRenderer, visibleShapes);

            FilterPipeline.SetThickness(thicknessTexture);
        }
        /// <summary>
        /// Turns one rotation angle about a centre into the Direct2D and Direct3D transforms, each
        /// built as "move centre to origin, rotate, move back". The Direct2D matrix uses the centre
        /// with Y negated and the opposite angle, matching its Y axis, which points the other way.
        /// </summary>
        public void Render(Rect visibleBounds, RenderTarget2D renderTarget, float globalRotation, Vector2 globalRotationCenter, bool enableNonAsync, bool limitShapesToRender = false)
        {
            var d2DMatrix = SharpDX.Matrix3x2.Translation(-globalRotationCenter.X, globalRotationCenter.Y) *
                SharpDX.Matrix3x2.Rotation(-globalRotation) *
                SharpDX.Matrix3x2.Translation(globalRotationCenter.X, -globalRotationCenter.Y);

            var d3dMatrix = SharpDX.Matrix.Translation(-globalRotationCenter.X, globalRotationCenter.Y, 0) *
                SharpDX.Matrix.RotationZ(globalRotation) *
                SharpDX.Matrix.Translation(globalRotationCenter.X, -globalRotationCenter.Y, 0);

            Render(visibleBounds, renderTarget, d2DMatrix, d3dMatrix, enableNonAsync, limitShapesToRender);
        }
        /// <summary>
        /// Draws one scan-only frame to the given target for analysis. Filtered C-scan values and
        /// view modifications are copied with an opaque blend, so the target receives the raw
        /// values rather than a blended image. Shapes, images and the background are not drawn. It
        /// uses whatever size, zoom and centre are currently set; ChunkAnalyseArea sets them per
        /// chunk before calling.
        /// </summary>
        public void NewRenderData(Rect visibleBounds, RenderTarget2D renderTarget, SharpDX.Matrix3x2 d2dTransform, SharpDX.Matrix d3dTransform)
        {
            if (!IsSafeToRender())
                return;

            List<ScanLayoutInfo> visibleScanList = CustomScanList == null ? ScanManager.ListScans(visibleBounds) : CustomScanList;
            List<IShape> visibleShapes = ShapeManager.ListShapes(visibleBounds);

            lock (ToolkitWriteableBitmapHost.RenderLock)
            {
                ScanCompositor.Begin();
                foreach (ScanLayoutInfo scanLayoutInfo in visibleScanList)
                {
                    if (scanLayoutInfo.SourceType == "CSCAN")
                    {
                        ScanCompositor.Draw(scanLayoutInfo, ActiveView, d3dTransform, true, false, true);
                    }
                }
                ScanCompositor.End();


                if (!layoutManager.Settings.HideModifications)
                {
                    ModificationRenderer.Begin(ScanCompositor.Camera, ScanCompositor.CompositeTexture);
                    foreach (IShape shape in visibleShapes)
                    {
                        if (shape is ModificationShape)
                        {
                            var modShape = shape as ModificationShape;
                            if (ActiveView.Id == modShape.Modification.ViewId)
                            {
                                ModificationRenderer.Draw(modShape, ActiveView, d3dTransform, DisplayCenter, DisplayZoom, 100f);
                            }
                        }
                    }
                    ModificationRenderer.End();
                }

                FilterPipeline.Process(ScanCompositor.CompositeTexture, true);

                GraphicsDevice.SetRenderTargets(renderTarget);
                GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Opaque);

                //draw the render target with the layout to the preview
                QuadRenderer.Draw(FilterPipeline.OutputTexture);

            }
        }

        /// <summary>
        /// While set, this scan is composited first. Other scans are shown only if
        /// ShowOtherScansWhenReprocessing is on, and the segment shapes of all other scans are
        /// drawn locked.
        /// </summary>
        public ScanLayoutInfo ReprocessingScan { get; set; }

        /// <summary>
        /// Builds the screen frame bottom-up: base-layer shapes, images on layers 0 and 1, the
        /// filtered scan texture, images on layer 2, then segment, back, front, design and top
        /// shapes, the selection and the thickness preview. Each Direct2D pass is drawn to the
        /// surface and copied onto the target with alpha blending. The view transform is pushed for
        /// the whole frame and popped at the end.
        /// </summary>
        public void Render(Rect visibleBounds, RenderTarget2D renderTarget, SharpDX.Matrix3x2 d2dTransform, SharpDX.Matrix d3dTransform, bool enableNonAsync, bool limitShapesToRender = false)
        {
            if (!IsSafeToRender())
                return;

            // Lets the compositors take in texture loads that have finished before this frame's
            // scans are drawn.
            BaseCompositor.UpdateTextureLoader();

            List<ScanLayoutInfo> visibleScanList = CustomScanList == null ? ScanManager.ListScans(visibleBounds) : CustomScanList;
            List<IShape> visibleShapes = ShapeManager.ListShapes(visibleBounds);

            SharpDX.Color4 backColor = InvertBackground ? new SharpDX.Color4(1, 1, 1, 0) : new SharpDX.Color4(0, 0, 0, 0);

            lock (ToolkitWriteableBitmapHost.RenderLock)
            {
                var zoom = (float)(1.0d / DisplayZoom);
                // Moves DisplayCenter to the origin, scales world units to pixels by
                // 1/DisplayZoom, then moves the origin to the surface centre.
                var viewTransform = SharpDX.Matrix3x2.Translation(-(float)DisplayCenter.X, -(float)DisplayCenter.Y) *
                    SharpDX.Matrix3x2.Scaling(zoom) *
                    SharpDX.Matrix3x2.Translation(Direct2DSurface.Width / 2, Direct2DSurface.Height / 2);

                {
                    // The thickness map is built before compositing so the filter pipeline has it
                    // when Process runs.
                    if (FilterPipeline.RequiresThickness)
                        RenderThicknessTexture(viewTransform, visibleShapes);
                }


                Direct2DSurface.PushTransform(viewTransform);

                if (!Wireframe)
                {
                    ScanCompositor.Begin();

                    if (ReprocessingScan != null && ReprocessingScan.SourceType == "CSCAN")
                    {
                        ScanCompositor.Draw(ReprocessingScan, ActiveView, d3dTransform, false, layoutManager.Settings.HideZeroValues, enableNonAsync);
                    }

                    // Normal scans are drawn when nothing is being reprocessed, or while
                    // reprocessing only if the setting asks to show the other scans.
                    if (ReprocessingScan == null || (ReprocessingScan != null && layoutManager.Settings.ShowOtherScansWhenReprocessing == true))
                    {
                        foreach (ScanLayoutInfo scanLayoutInfo in visibleScanList)
                        {
                            if (scanLayoutInfo.SourceType == "CSCAN")
                            {
                                ScanCompositor.Draw(scanLayoutInfo, ActiveView, d3dTransform, false, layoutManager.Settings.HideZeroValues, enableNonAsync);
                            }
                        }
                    }
                    ScanCompositor.End();


                    if (!layoutManager.Settings.HideModifications)
                    {
                        ModificationRenderer.Begin(ScanCompositor.Camera, ScanCompositor.CompositeTexture);
                        foreach (IShape shape in visibleShapes)
                        {
                            if (shape is ModificationShape)
                            {
                                var modShape = shape as ModificationShape;
                                if (ActiveView.Id == modShape.Modification.ViewId)
                                {
                                    ModificationRenderer.Draw(modShape, ActiveView, d3dTransform, DisplayCenter, DisplayZoom, 1f);
                                }
                            }
                        }
                        ModificationRenderer.End();
                    }

                    // Turns the composite into FilterPipeline.OutputTexture, which is copied to
                    // the target further down.
                    FilterPipeline.Process(ScanCompositor.CompositeTexture, false);
                }

                GraphicsDevice.SetRenderTargets(renderTarget);
                // Cleared with a zero-alpha colour so later passes blend over transparency.
                GraphicsDevice.Clear(backColor);
                GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.AlphaBlend);

                if (!limitShapesToRender)
                {
                    // First Direct2D pass: only shapes flagged Base, so they end up under the
                    // images and the scan texture. The foreach casts every listed shape to
                    // BaseShape, so each shape ShapeManager returns must derive from it.
                    Direct2DSurface.BeginDraw(backColor);

                    if (layoutManager.Settings.EnableAntialiasing)
                    {
                        Direct2DSurface.Antialiased = true;
                    }
                    // **Draw Base Shapes..
                    foreach (BaseShape shape in visibleShapes)
                    {
                        if (shape.RenderLayer.HasFlag(RenderLayer.Base))
                            shape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Base, InvertBackground);
                    }
                    Direct2DSurface.Antialiased = false;

                    Direct2DSurface.EndDraw();
                    QuadRenderer.Draw(Direct2DSurface.OutputTexture);
                }

                if (!Wireframe && !layoutManager.Settings.HideImages)
                {
                    ImageCompositor.Alpha = layoutManager.Settings.ImageAlpha;
                    ImageCompositor.Begin();
                    foreach (ScanLayoutInfo scanLayoutInfo in visibleScanList)
                    {
                        // Image sources on render layers 0 and 1 go under the scan texture. Layer
                        // 2 is drawn after it.
                        if (scanLayoutInfo.RenderLayer == 0 || scanLayoutInfo.RenderLayer == 1)
                        {
                            if (scanLayoutInfo.SourceType == "IMAGE")
                            {
                                ImageCompositor.Draw(scanLayoutInfo, ActiveView, d3dTransform, enableNonAsync);
                            }
                        }
                    }
                    ImageCompositor.End();
                }

                //**Draw the general scan texture over the base shapes..
                if (!Wireframe)
                {
                    //draw the render target with the layout to the screen
                
                    
                    QuadRenderer.Draw(FilterPipeline.OutputTexture);

                    //Draw images that sit on top of generic gates / waves / background
                    ImageCompositor.Alpha = layoutManager.Settings.ImageAlpha;
                    // Second image pass, for layer-2 images that must cover the scan data.
                    ImageCompositor.Begin();
                    foreach (ScanLayoutInfo scanLayoutInfo in visibleScanList)
                    {
                        if (scanLayoutInfo.RenderLayer == 2)
                        {
                            if (scanLayoutInfo.SourceType == "IMAGE")
                            {
                                ImageCompositor.Draw(scanLayoutInfo, ActiveView, d3dTransform, enableNonAsync);
                            }
                        }
                    }
                    ImageCompositor.End();
                }


 // Second Direct2D pass for everything above the scans. When limitShapesToRender is true, both
 // shape passes and the selection are skipped.
 if (!limitShapesToRender)
                {
                    Direct2DSurface.BeginDraw(backColor);

                    if (layoutManager.Settings.EnableAntialiasing)
                    {
                        Direct2DSurface.Antialiased = true;
                    }

                    //draw segment shapes first!
                    foreach (BaseShape shape in visibleShapes)
                    {
                        // Segment shapes go first so other front shapes cover them. DrawLocked is
                        // true for every segment not belonging to ReprocessingScan and is reset to
                        // false when nothing is being reprocessed, so no stale state carries over.
                        if (shape is SegmentShape)
                        {
                            if (ReprocessingScan != null)
                            {
                                (shape as SegmentShape).DrawLocked = (shape as SegmentShape).ScanLayoutInfo != ReprocessingScan;
                            }
                            else
                            {
                                (shape as SegmentShape).DrawLocked = false;
                            }

                            // With a custom list, only segments whose scan id is in it are drawn.
                            if (CustomScanList != null)
                            {
                                if (CustomScanList.Select(s => s.Id).Contains((shape as SegmentShape).ScanLayoutInfo.Id))
                                {
                                    shape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Front, InvertBackground);
                                }
                            }
                            else
                            {
                                shape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Front, InvertBackground);
                            }
                        }
                    }

                    //Draw back shapes..
                    foreach (BaseShape shape in visibleShapes)
                    {
                        // Shapes flagged Back are drawn after the segments and before the
                        // remaining front shapes.
                        if (shape.RenderLayer.HasFlag(RenderLayer.Back))
                        {
                            shape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Back, InvertBackground);
                        }
                    }

                    //Draw other shapes..
                    foreach (BaseShape shape in visibleShapes)
                    {
                        // Segments are excluded here because the loop above has already drawn
                        // them.
                        if (!(shape is SegmentShape))
                        {
                            if (shape.RenderLayer.HasFlag(RenderLayer.Front))
                            {
                                shape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Front, InvertBackground);
                            }
                        }
                    }

                    if (DesignShape != null)
                    {
                        DesignShape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Front, InvertBackground);
                    }

                    //Draw the Top most shape..
                    foreach (BaseShape shape in visibleShapes)
                    {
                        // Top-layer shapes are drawn last of all listed shapes, so the design
                        // shape and front shapes sit beneath them.
                        if (shape.RenderLayer.HasFlag(RenderLayer.Top))
                        {
                            shape.Draw(Direct2DSurface, displayZoom, d2dTransform, RenderLayer.Top, InvertBackground);
                        }
                    }
                    
                    // The selection outline is drawn above every shape. Control points appear only
                    // when exactly one item is selected: a shape's own, or those of a scan's
                    // linked shape. Any exception in that step is swallowed, so the frame still
                    // finishes.
                    if (layoutManager.Selection.Count > 0)
                    {
                        layoutManager.Selection.Draw(Direct2DSurface, displayZoom, InvertBackground);
                        if (layoutManager.Selection.Count == 1)
                        {
                            try
                            {
                                foreach (var selectable in layoutManager.Selection.SelectedItems)
                                {
                                    if (selectable is IShape)
                                    {
                                        (selectable as BaseShape).DrawControlPoints(Direct2DSurface, displayZoom, InvertBackground);
                                    }
                                    if (selectable is ScanLayoutInfo)
                                    {
                                        var scanLayoutInfo = selectable as ScanLayoutInfo;
                                        if (scanLayoutInfo.LinkedShape != null)
                                        {
                                            scanLayoutInfo.LinkedShape.DrawControlPoints(Direct2DSurface, displayZoom, InvertBackground);
                                        }
                                    }
                                }

                            }
                            catch
                            {
                            }
                        }
                    }


                    // Don't forget to call EndDraw on the Direct2DSurface!
                    Direct2DSurface.Antialiased = false;
                    // EndDraw must be reached before OutputTexture is copied below.
                    Direct2DSurface.EndDraw();

                }
                
                QuadRenderer.Draw(Direct2DSurface.OutputTexture);

                // Draws the white background stretched to 300x200 and tinted black, then the
                // thickness texture over it at the same spot.
                if (thicknessTexture != null)
                {
                    spriteBatch.Begin(); // Begins the sprite batch
                    spriteBatch.Draw(backgroundTexture, new SharpDX.RectangleF(0, 0, 300, 200), Color.Black);
                    spriteBatch.Draw(thicknessTexture, new SharpDX.RectangleF(0, 0, 300, 200), Color.White);
                    spriteBatch.End();
                }

                // Matches the PushTransform at the start of the frame.
                Direct2DSurface.PopTransform();
            }
        }

        public void AddGroup(GroupShape group)
        {
            ShapeManager.AddGroup(group);
        }

        /// <summary>
        /// Also takes the group out of the selection so it is no longer drawn with selection
        /// outlines.
        /// </summary>
        public void RemoveGroup(GroupShape group)
        {
            ShapeManager.RemoveGroup(group);
            layoutManager.Selection.Remove(group);
        }

        public void AddShape(BaseShape shape, bool persistent = false)
        {
         ShapeManager.AddShape(shape, persistent);
        }

        /// <summary>
        /// Besides leaving ShapeManager, a selectable shape leaves the selection and a shape with
        /// content closes its content window.
        /// </summary>
        public void RemoveShape(BaseShape shape)
        {
            ShapeManager.RemoveShape(shape);

            if (shape is ISelectable)
            {
                layoutManager.Selection.Remove(shape as ISelectable);
            }

            if (shape is IHasContent)
            {
                (shape as IHasContent).RemoveContentWindow();
            }
        }
        /// <summary>
        /// Removes a scan's layout entry. Its linked shape is removed directly through
        /// ShapeManager. AScan pins inside the scan's world bounds get their content windows closed
        /// but stay in the layout. A scan without layout info is ignored.
        /// </summary>
        public void RemoveScan(Scan scan)
        {
            ScanLayoutInfo scanLayoutInfo = ScanManager.GetScanLayoutInfoByScanID(scan.Id);
            if (scanLayoutInfo != null)
            {
                if (scanLayoutInfo.LinkedShape != null)
                {
                    ShapeManager.RemoveShape(scanLayoutInfo.LinkedShape);
                }

                var shapes = ShapeManager.ListShapes(scanLayoutInfo.WorldBounds);
                foreach (IShape shape in shapes)
                {
                    if (shape is PinShape)
                    {
                        var pinShape = shape as PinShape;
                        if (pinShape.ObjectType == ObjectType.AScanPin)
                        {
                            pinShape.RemoveContentWindow();
                        }
                    }
                }

                ScanManager.RemoveScan(scanLayoutInfo);
            }
        }

        /// <summary>
        /// Replaces the selection with the given scans' layout entries. Scans that have no layout
        /// info are skipped, so the result may be smaller or empty.
        /// </summary>
        public void SelectScans(IEnumerable<Scan> scans)
        {
            layoutManager.Selection.Clear();
            foreach (var scan in scans)
            {
                ScanLayoutInfo scanLayoutInfo = ScanManager.GetScanLayoutInfoByScanID(scan.Id);
                if (scanLayoutInfo != null)
                {
                    layoutManager.Selection.Add(scanLayoutInfo);
                }
            }
        }

        //Converts a point on the display to a point in the layout..
        public System.Windows.Point GetWorldPosition(System.Windows.Point screenPosition)
        {
            // The screen centre uses integer halves of the compositor size, read through
            // layoutManager.Renderer. Example: 800x600, DisplayCenter (100, 50), DisplayZoom 2 and
            // screen point (500, 300) give world (300, -50).
            var screenCenterX = layoutManager.Renderer.ScanCompositor.Width / 2;
            var screenCenterY = layoutManager.Renderer.ScanCompositor.Height / 2;

            double layoutWorldX = this.DisplayCenter.X + (screenPosition.X - screenCenterX) * DisplayZoom;
            // The minus signs undo DisplayCenter's inverted Y and turn screen-down into
            // world-down.
            double layoutWorldY = -this.DisplayCenter.Y - (screenPosition.Y - screenCenterY) * DisplayZoom;

            return new System.Windows.Point(layoutWorldX, layoutWorldY);
        }

        //Create a 32-bit BGRA render target for displaying the final render to the screen..
        public RenderTarget2D CreateRenderTarget(int width, int height)
        {
            // The caller owns the returned target and must dispose it.
            return RenderTarget2D.New(GraphicsDevice, width, height, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm, TextureFlags.ShaderResource | TextureFlags.RenderTarget, 1);
        }
        //Create a 32-bit float for storig data that will be processed on the CPU..
        public RenderTarget2D CreateDataRenderTarget(int width, int height)
        {
            // One float channel per pixel, matching the float[] read back in ChunkAnalyseArea. The
            // caller disposes it.
            return RenderTarget2D.New(GraphicsDevice, width, height, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float, TextureFlags.ShaderResource | TextureFlags.RenderTarget, 1);
        }

        // Need to analyse area in chunks to handle very large scans..
        private float[] ChunkAnalyseArea(Rect bounds, SharpDX.Matrix d3dTransform, int maxChunkSize)
        {
            // Chunks per axis, rounded up. Example: a width of 10000 with chunks of 4096 gives 3
            // columns, 4096, 4096 and 1808 px wide. A width or height of 0 gives no chunks.
            var xCount = (int)Math.Ceiling(bounds.Width / maxChunkSize);
            var yCount = (int)Math.Ceiling(bounds.Height / maxChunkSize);

            // Start values that any in-range pixel replaces. If no pixel falls in range, the
            // result stays [float.MaxValue, float.MinValue, 0].
            float min = float.MaxValue;
            float max = float.MinValue;
            float total = 0;
            int count = 0;
            int chunkCount = 0;
            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    chunkCount++;

                    int width = maxChunkSize;
                    int height = maxChunkSize;

                    //adjust size for right edge chunks..
                    if ((x + 1) * maxChunkSize > bounds.Width)
                    {
                        // The last column takes the remaining width, rounded up, so the chunks
                        // cover the whole bounds.
                        width = (int)Math.Ceiling(bounds.Width - x * maxChunkSize);
                    }
                    //adjust size for bottom edge chunks..
                    if ((y + 1) * maxChunkSize > bounds.Height)
                    {
                        height = (int)Math.Ceiling(bounds.Height - y * maxChunkSize);
                    }

                    var vb = bounds.TopLeft;
                    Rect chunkBounds = new Rect(vb.X + x * maxChunkSize, vb.Y + y * maxChunkSize, width, height);
                    // Each chunk is rendered centred on itself, with Y inverted to fit
                    // DisplayCenter.
                    System.Windows.Point displayCenter = chunkBounds.GetCenter().InvertY();

                    //Need to set a display zoom of 1 to prevent ScanTextures from being chosen..
                    this.DisplayZoom = 1.0d;
                    // The setters push zoom 1 and this centre into the compositors before the
                    // chunk is rendered.
                    this.DisplayCenter = displayCenter;

                    //Analysis measures pixel data, not points in layout, so needs to be executed at display zoom 1
                    SafeResize((int)chunkBounds.Width, (int)chunkBounds.Height, true);
                    // A new float target for every chunk. It is disposed right after read-back, so
                    // only one exists at a time.
                    RenderTarget2D chunkRenderTarget = CreateDataRenderTarget((int)chunkBounds.Width, (int)chunkBounds.Height);
                    NewRenderData(chunkBounds, chunkRenderTarget, SharpDX.Matrix3x2.Identity, d3dTransform);

                    float[] chunkPixels = chunkRenderTarget.GetData<float>(0, 0);
                    chunkRenderTarget.Dispose();

                    for (int i = 0; i < chunkPixels.Length; i++)
                    {
                        float val = chunkPixels[i];
                        // Only values within the active view's range count: the minimum is
                        // included, the maximum excluded.
                        if (val >= ActiveView.MinimumDataPoint && val < ActiveView.MaximumDataPoint)
                        {
                            count++;
                            total += val;

                            if (val < min)
                                min = val;

                            if (val > max)
                                max = val;
                        }
                    }
                    chunkPixels = null;
                }
            }

            // Turns the running sum into a mean. With no counted pixels the total stays 0, which
            // also avoids division by zero.
            if (count > 0)
                total /= count;

            return new float[] { min, max, total };
        }

        /// <summary>
        /// Statistics for an area shape over its axis-aligned world bounds, without rotation.
        /// Returns [min, max, mean] from ChunkAnalyseArea. The shape must also implement
        /// ISelectable, and its Entity must be an Area, otherwise the casts throw.
        /// </summary>
        public float[] AnalyseArea(IShape areaShape)
        {
            Area area = (Area)areaShape.Entity;

            Rect bounds = ((ISelectable)areaShape).WorldBounds;
            SharpDX.Matrix d3dTransform = Matrix.Identity;

            System.Windows.Point displayCenter = bounds.GetCenter();
            System.Windows.Size targetSize = bounds.Size;

            //Analysis measures pixel data, not points in layout, so needs to be executed at display zoom 1
            SafeResize((int)targetSize.Width, (int)targetSize.Height, true);

            // Pixel-for-unit sampling needs zoom 1. ChunkAnalyseArea sets zoom and centre again
            // for each chunk.
            this.DisplayZoom = 1.0d;
            this.DisplayCenter = displayCenter.InvertY();

            return ChunkAnalyseArea(bounds, d3dTransform, MAX_CHUNK_SIZE);
        }

        /// <summary>
        /// Statistics for one scan. The box uses ScaleY as width and ScaleX as height, centred on
        /// the scan position with Y negated. Scan pixels are rotated about that centre by the
        /// scan's Rotation plus a quarter turn before sampling.
        /// </summary>
        public float[] AnalyseScan(ScanLayoutInfo scanLayoutInfo)
        {
            Size size = new Size(scanLayoutInfo.ScaleY, scanLayoutInfo.ScaleX);
            System.Windows.Point center = new System.Windows.Point(scanLayoutInfo.PositionX, scanLayoutInfo.PositionY);
            Size targetSize = size;
            Rect renderBounds = new Rect(new System.Windows.Point((double)(center.X - targetSize.Width / 2), (double)(-center.Y - targetSize.Height / 2)), targetSize);

            //Analysis measures pixel data, not points in layout, so needs to be executed at display zoom 1
            SafeResize((int)targetSize.Width, (int)targetSize.Height, true);

            this.DisplayZoom = 1.0d;
            this.DisplayCenter = center.InvertY();

            var origin = center.ToVector2();
            float rotation = (float)scanLayoutInfo.Rotation + (float)Math.PI / 2;

            SharpDX.Matrix d3dMatrix = SharpDX.Matrix.Translation(-origin.X, origin.Y, 0) *
                SharpDX.Matrix.RotationZ(rotation) *
                SharpDX.Matrix.Translation(origin.X, -origin.Y, 0);

            return ChunkAnalyseArea(renderBounds, d3dMatrix, MAX_CHUNK_SIZE);
        }


        /// <summary>
        /// Statistics for a plate. Its size is swapped for Vertical orientation. Any other
        /// orientation must be 0 or 1, or an exception is thrown. The plate's local centre is moved
        /// to layout space to centre the box, and the plate's rotation is applied to the scans,
        /// with a quarter turn added when PlateOrientation is 2.
        /// </summary>
        public float[] AnalysePlate(IShape plateShape)
        {
            PlateInfo plateInfo = (PlateInfo)plateShape.Entity;

            Size size;

            switch ((PlateOrientation)plateInfo.PlateOrientation)
            {
                case PlateOrientation.Vertical:
                    size = new Size(plateInfo.Size.Height, plateInfo.Size.Width);
                    break;

                default:
                    if (plateInfo.PlateOrientation < 0 || plateInfo.PlateOrientation > 1)
                        throw new Exception("Invalid plate orientation");
                    size = new Size(plateInfo.Size.Width, plateInfo.Size.Height);
                    break;
            }

            Size targetSize = size;

            //This point is the local plate point that can always be relied upon as the center..
            System.Windows.Point center = new System.Windows.Point(plateInfo.Size.Width / 2, plateInfo.Size.Height / 2);

            //Transform to Layout space..
            System.Windows.Point layoutPoint = TransformPlatePointToLayoutPosition(plateShape, plateInfo, center);

            // The box is centred on the layout point. Unlike AnalyseScan, Y is not negated here,
            // while the centre and rotation origin below use the inverted point.
            Rect renderBounds = new Rect(new System.Windows.Point((double)(layoutPoint.X - targetSize.Width / 2), (double)(layoutPoint.Y - targetSize.Height / 2)), targetSize);

            //Analysis measures pixel data, not points in layout, so needs to be executed at display zoom 1
            SafeResize((int)targetSize.Width, (int)targetSize.Height, true);
            this.DisplayZoom = 1.0d;
            this.DisplayCenter = layoutPoint.InvertY();

            var origin = layoutPoint.InvertY().ToVector2();
            float rotation = (float)plateInfo.Rotation;
            if (plateInfo.PlateOrientation == 2)
            {
                rotation += (float)Math.PI / 2;
            }

            SharpDX.Matrix d3dMatrix = SharpDX.Matrix.Translation(-origin.X, origin.Y, 0) *
                SharpDX.Matrix.RotationZ(rotation) *
                SharpDX.Matrix.Translation(origin.X, -origin.Y, 0);


            return ChunkAnalyseArea(renderBounds, d3dMatrix, MAX_CHUNK_SIZE);

        }


        /// <summary>
        /// Maps a plate-local point to layout coordinates. Plate size comes from the annular or
        /// rectangular fields; any other type throws. The point must lie in [0, width) x [0,
        /// height), or an exception is thrown. Axes are then mirrored by PlateReference, and the
        /// point is rotated by -Rotation and translated to the plate position.
        /// </summary>
        System.Windows.Point TransformPlatePointToLayoutPosition(IShape plateShape, PlateInfo plateInfo, System.Windows.Point point)
        {
            double plateWidth;
            double plateHeight;

            switch ((PlateType)plateInfo.PlateType)
            {
                case PlateType.Annular:
                    plateWidth = plateInfo.AnnularPlateLength;
                    plateHeight = plateInfo.AnnularPlateWidth;
                    break;
                case PlateType.Rectangular:
                    plateWidth = plateInfo.RectangularPlateSizeX;
                    plateHeight = plateInfo.RectangularPlateSizeY;
                    break;
                default:
                    throw new Exception("Unsupported plate type");
            }

            // The bounds are half-open, so a point exactly on the far edge is rejected.
            if (point.X < 0 || point.Y < 0 || point.X >= plateWidth || point.Y >= plateHeight)
            {
                throw new Exception("Point is not within plate bounds");
            }

            double x = point.X;
            double y = point.Y;

            SharpDX.Matrix3x2 matrix;
            switch ((PlateType)plateInfo.PlateType)
            {
                case PlateType.Annular:

                    // Reference 4 measures X from the opposite end of an annular plate.
                    if (plateInfo.PlateReference == 4)
                    {
                        x = plateInfo.AnnularPlateLength - x;
                    }

                    // Y is measured down from the annular width and negated. The shape passed in
                    // must be an AnnularPlateShape, otherwise the cast yields null and this line
                    // throws.
                    y = -((plateShape as AnnularPlateShape).AnnularWidth - y);

                    matrix = SharpDX.Matrix3x2.Rotation(-(float)plateInfo.Rotation) *
                        SharpDX.Matrix3x2.Translation(new SharpDX.Vector2((float)plateInfo.PositionX, (float)plateInfo.PositionY));

                    break;
                case PlateType.Rectangular:

                    // Rectangular mirroring: reference 4 or 2 flips X, and reference 1 or 2 flips
                    // Y. Example: a 10x4 plate with reference 2 turns (1, 1) into (9, 3), which
                    // becomes (109, 53) at position (100, 50) with no rotation.
                    if (plateInfo.PlateReference == 4 || plateInfo.PlateReference == 2)
                    {
                        x = plateInfo.RectangularPlateSizeX - x;
                    }

                    if (plateInfo.PlateReference == 1 || plateInfo.PlateReference == 2)
                    {
                        y = plateInfo.RectangularPlateSizeY - y;
                    }

                    // With SharpDX row-vector matrices the point is rotated first and then
                    // translated to the plate position.
                    matrix = SharpDX.Matrix3x2.Rotation(-(float)plateInfo.Rotation) *
                        SharpDX.Matrix3x2.Translation(new SharpDX.Vector2((float)plateInfo.PositionX, (float)plateInfo.PositionY));

                    break;
                default:
                    throw new Exception("Unsupported plate type");
            }

            SharpDX.Vector2 point2 = new SharpDX.Vector2((float)x, (float)y);
            return SharpDX.Matrix3x2.TransformPoint(matrix, point2).ToPoint();
        }
    }
}
