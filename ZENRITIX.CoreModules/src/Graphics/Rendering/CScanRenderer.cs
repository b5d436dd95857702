using System.Windows;
using ZENRITIX.CoreModules.Graphics.Scans;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Graphics.Filters;
using Milabex.Graphics.Direct2D;
using Milabex.Graphics.DirectX;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.Core.Graphics.Framework;
using Milabex.WPF.Controls;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// DirectX rendering class for a CScan.
    /// </summary>
    public class CScanRenderer : BaseRenderer, IScanRenderer
    {
        /// <summary>
        /// Fires when the underlying DirectX nodes (DirectXHost and ToolkitWriteableBitmapHost) have both been loaded.
        /// </summary>
        public event System.EventHandler Loaded;

        private double displayZoom;

        /// <summary>
        /// Gets or sets the display zoom. 1 is 100%, 2 is 200%, 0.5 is 50%, etc. Must be positive and non-zero!!!
        /// </summary>
        public double DisplayZoom
        {
            get { return displayZoom; }
            set
            {
                displayZoom = value;
            }
        }

        private Point displayCenter;

        /// <summary>
        /// Gets or sets the display center.
        /// </summary>
        public Point DisplayCenter
        {
            get { return displayCenter; }
            set
            {
                displayCenter = value;
            }
        }

        private GradientData gradientData;

        /// <summary>
        /// Gets or sets the color gradient.
        /// </summary>
        public GradientData GradientData
        {
            get { return gradientData; }
            set
            {
                gradientData = value;
                if (ScanCompositor != null)
                    ScanCompositor.GradientData = gradientData;
                if (FilterPipeline != null)
                    FilterPipeline.GradientData = gradientData;
            }
        }

        /// <summary>
        /// Gets or sets the scan compositor.
        /// </summary>
        public ScanCompositor ScanCompositor { get; set; }
        /// <summary>
        /// Gets or sets the image compositor.
        /// </summary>
        public ImageCompositor ImageCompositor { get; set; }
        /// <summary>
        /// Gets or sets the filter pipeline.
        /// </summary>
        public FilterPipeline FilterPipeline { get; set; }
        /// <summary>
        /// Gets or sets the texture loader.
        /// </summary>
        public TextureLoader TextureLoader { get; set; }
        /// <summary>
        /// Gets or sets the quad renderer.
        /// </summary>
        public QuadRenderer QuadRenderer { get; set; }
        /// <summary>
        /// Gets or sets the Direct2D drawing helper.
        /// </summary>
        public Direct2DSurface Direct2DSurface { get; set; }

        /// <summary>
        /// Gets or sets the scan texture.
        /// </summary>
        public Texture2D ScanTexture { get; set; }

        private Scan scan;

        /// <summary>
        /// Gets or sets the scan data.
        /// </summary>
        public Scan Scan
        {
            get { return scan; }
            set
            {
                scan = value;
            }
        }

        private ScanLayer scanLayer;

        /// <summary>
        /// Gets or sets the scan layer.
        /// </summary>
        public ScanLayer ScanLayer
        {
            get { return scanLayer; }
            set
            {
                scanLayer = value;
                if (ScanTexture != null)
                {
                    ScanTexture.Dispose();
                    ScanTexture = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the background is inverted (white instead of black).
        /// </summary>
        public bool InvertBackground { get; set; }

        Inspection inspection;

        private bool contentLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanRenderer"/> class.
        /// </summary>
        public CScanRenderer(Inspection inspection)
        {
            this.inspection = inspection;
        }

        /// <summary>
        /// Loads all required graphics content.
        /// </summary>
        public override void LoadContent()
        {
            if (!contentLoaded)
            {
                QuadRenderer = new QuadRenderer(this.GraphicsDevice, this.Content);
                TextureLoader = new TextureLoader(this.GraphicsDevice, this.Content, true);
                ScanCompositor = new ScanCompositor(this.GraphicsDevice, inspection, this.Content, 1, 1, true);
                ImageCompositor = new ImageCompositor(this.GraphicsDevice, inspection, this.Content, 1, 1, true);
                ScanCompositor.GradientData = GradientData;
                FilterPipeline = new FilterPipeline(this.GraphicsDevice, this.Content, 1, 1);
                FilterPipeline.GradientData = GradientData;
                Direct2DSurface = new Direct2DSurface(this.GraphicsDevice, this.Content, 1, 1);

                if (Loaded != null)
                    Loaded(this, System.EventArgs.Empty);

                contentLoaded = true;
            }
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        public int Width { get { return ScanCompositor.Width; } }
        /// <summary>
        /// Gets the height.
        /// </summary>
        public int Height { get { return ScanCompositor.Height; } }

        /// <summary>
        /// Resize handler.
        /// </summary>
        /// <param name="width">New width.</param>
        /// <param name="height">New height.</param>
        public override void Resize(int width, int height)
        {
            base.Resize(width, height);
            if (ScanCompositor != null)
                ScanCompositor.Resize(width, height);
            if (ImageCompositor != null)
                ImageCompositor.Resize(width, height);
            if (FilterPipeline != null)
                FilterPipeline.Resize(width, height);
            if (Direct2DSurface != null)
                Direct2DSurface.Resize(width, height);
        }

        /// <summary>
        /// Gets the model space scan bounds, centered at (0,0).
        /// </summary>
        /// <returns>Rect.</returns>
        public System.Windows.Rect GetScanBounds()
        {
            return Scan.GetBounds();
        }

        private bool IsSafeToRender()
        {
            if (Scan == null || ScanLayer == null || GradientData == null || QuadRenderer == null || ScanCompositor == null)
                return false;

            return true;
        }

        /// <summary>
        /// Draws the bscan.
        /// </summary>
        public override void Draw(RenderTarget2D renderTarget)
        {
            if (!IsSafeToRender())
                return;

            if (ScanTexture == null)
            {
                if (scan.SourceType == "CSCAN")
                    ScanTexture = TextureLoader.LoadFromZENRITIX(Scan, ScanLayer.GateName, 0, true);
                else if (scan.SourceType == "IMAGE")
                    ScanTexture = TextureLoader.LoadImageFromZENRITIX(ScanLayer, inspection.Id, 0);
            }

            lock (ToolkitWriteableBitmapHost.RenderLock)
            {
                ScanCompositor.DisplayZoom = DisplayZoom;
                ScanCompositor.DisplayCenter = DisplayCenter;
                ScanCompositor.DisplaySize = new System.Windows.Size(this.Width, this.Height);

                ImageCompositor.DisplayZoom = DisplayZoom;
                ImageCompositor.DisplayCenter = DisplayCenter;
                ImageCompositor.DisplaySize = new System.Windows.Size(this.Width, this.Height);

                if (scan.SourceType == "CSCAN")
                {
                    double thickness = (ScanLayer.GateType == 1) ? 2 : 1;
                    ScanCompositor.Begin();
                    ScanCompositor.Draw(Scan, ScanTexture, 0f, 100f, (float)thickness);
                    ScanCompositor.End();
                    FilterPipeline.Process(ScanCompositor.CompositeTexture, false);
                }

                Color4 colorKey = InvertBackground ? new Color4(1f, 1f, 1f, 0f) : new Color4(0f, 0f, 0f, 0f);
                Color borderColor = InvertBackground ? Color.Black : Color.White;
                float globalScale = (float)(1 / DisplayZoom);
                SharpDX.Matrix3x2 modelToTargetDIP = SharpDX.Matrix3x2.Translation((float)-DisplayCenter.X, (float)-DisplayCenter.Y) // move the model such that the desired location is at the layout center
                * SharpDX.Matrix3x2.Scaling(globalScale)  // scale to desired percentage
                * SharpDX.Matrix3x2.Translation(Direct2DSurface.Width / 2, Direct2DSurface.Height / 2); // move the center over to the middle of the surface
                               
                Direct2DSurface.BeginDraw(colorKey);
                Direct2DSurface.PushTransform(modelToTargetDIP);
                Direct2DSurface.DrawRectangle(new SharpDX.RectangleF((float)(-scan.Width / 2), (float)(-scan.Height / 2), (float)scan.Width, (float)scan.Height), Direct2DSurface.GetBrush(borderColor), 1f / globalScale);
                Direct2DSurface.PopTransform();
               
                Direct2DSurface.EndDraw();

                GraphicsDevice.SetRenderTargets(renderTarget);
                GraphicsDevice.Clear(colorKey);

                GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.AlphaBlend);
                QuadRenderer.Draw(FilterPipeline.OutputTexture);

                if (scan.SourceType == "IMAGE")
                {
                    ImageCompositor.Alpha = 1;
                    ImageCompositor.Begin();
                    ImageCompositor.Draw(scan, ScanTexture);
                    ImageCompositor.End();
                }

                QuadRenderer.Draw(Direct2DSurface.OutputTexture);
            }
        }

        RenderTarget2D IScanRenderer.RenderTarget
        {
            get
            {
                return base.RenderTarget;
            }
        }
    }
}
