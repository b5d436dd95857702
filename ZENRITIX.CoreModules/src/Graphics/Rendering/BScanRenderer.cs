using System.Windows;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Graphics.Filters;
using Milabex.Graphics.Direct2D;
using Milabex.DSP.UT;
using Milabex.Graphics.DirectX;
using Milabex.WPF.Services;
using SharpDX;
using SharpDX.IO;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.Core.Graphics.Framework;
using Milabex.WPF.Controls;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.EF;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// DirectX rendering class for a BScan.
    /// </summary>
    public class BScanRenderer : BaseRenderer, IScanRenderer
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
                if (ScanCompositor != null)
                    ScanCompositor.DisplayZoom = value;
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
                if (ScanCompositor != null)
                    ScanCompositor.DisplayCenter = value;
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
        /// Gets or sets the scan data.
        /// </summary>
        public Scan Scan { get; set; }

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
            }
        }

        Inspection inspection;

        private bool contentLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="BScanRenderer"/> class.
        /// </summary>
        /// <param name="inspection">Containing inspection.</param>
        public BScanRenderer(Inspection inspection)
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
                TextureLoader = new TextureLoader(this.GraphicsDevice, this.Content, false);
                ScanCompositor = new ScanCompositor(this.GraphicsDevice, inspection, this.Content, 1, 1, false);
                ScanCompositor.GradientData = GradientData;

                FilterPipeline = new FilterPipeline(this.GraphicsDevice, this.Content, 1, 1);
                Direct2DSurface = new Direct2DSurface(this.GraphicsDevice, this.Content, 1, 1);

                FilterPipeline.GradientData = this.GradientData;
                CreateTexture();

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
            if (FilterPipeline != null)
                FilterPipeline.Resize(width, height);
            if (Direct2DSurface != null)
                Direct2DSurface.Resize(width, height);
        }

        Texture2D scanTexture = null;

        /// <summary>
        /// Creates the texture for the scan.
        /// </summary>
        void CreateTexture()
        {
            // Use the reader to build a 2D texture
            var janus = GetDataReader();
            if (janus != null)
            {
                var scanService = ServiceManager.GetService<Core.Services.IFileManagerService>();
                var path = scanService.GetAScanPath(Scan.InspectionId, Scan.AScanId);

                janus.OpenAScanFile(path);

                int width = (int)Scan.Height;
                int height = janus.AScanDataHeader.DataDimensionSizes[1]; 
                proxyScan = new ZENRITIX.Data.EF.Scan
                {
                    Width = width * 2,
                    Height = height / 2,
                    DataWidth = width,
                    DataHeight = height,
                    ScanDirection = 1
                };
                scanTexture = Texture2D.New(GraphicsDevice, width, height, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float);
                float[] data = new float[height * width];
                for (int x = 0; x < width; x++)
                {
                    var buffer = janus.GetAscanBuffer(path, new System.Windows.Point(0, x), height, 25);
                    for (int y = 0; y < height; y++)
                    {
                        int index = y * width + x;
                        float val = buffer[y];
                        if (val == 0)
                            val = 0.000001f;
                        data[index] = (val / 255f) * 100;
                    }
                }

                scanTexture.SetData(data);
                janus.Close();
            }
        }

        private Milabex.DSP.UT.IAScanDataReader GetDataReader()
        {
            foreach (var dr in Milabex.WPF.Services.ServiceManager.GetServices<Milabex.DSP.UT.IAScanDataReader>())
            {
                foreach (int supportedDeviceId in dr.SupportedDevices)
                    if (Scan.DeviceId == supportedDeviceId)
                        return dr;
            }
            return null;
        }


        /// <summary>
        /// Gets the model space scan bounds, centered at (0,0).
        /// </summary>
        /// <returns>Rect.</returns>
        public System.Windows.Rect GetScanBounds()
        {
            return proxyScan != null ? proxyScan.GetBounds() : System.Windows.Rect.Empty;
        }

        Scan proxyScan = null;

        /// <summary>
        /// Draws the bscan.
        /// </summary>
        public override void Draw(RenderTarget2D renderTarget)
        {
            if (Scan == null || ScanLayer == null || GradientData == null || QuadRenderer == null || ScanCompositor == null || proxyScan == null || scanTexture == null)
                return;

            lock (ToolkitWriteableBitmapHost.RenderLock)
            {
                ScanCompositor.DisplayZoom = DisplayZoom;
                ScanCompositor.DisplayCenter = DisplayCenter;
                ScanCompositor.DisplaySize = new System.Windows.Size(this.Width, this.Height);

                ScanCompositor.Begin();
                ScanCompositor.Draw(proxyScan, scanTexture, 1f, 0f, 100f); 

                ScanCompositor.End();

                FilterPipeline.Process(ScanCompositor.CompositeTexture, false);

                GraphicsDevice.SetRenderTargets(renderTarget);
                GraphicsDevice.Clear(new Color4(0, 0, 0, 0));
                GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Opaque);
                QuadRenderer.Draw(FilterPipeline.OutputTexture);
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
