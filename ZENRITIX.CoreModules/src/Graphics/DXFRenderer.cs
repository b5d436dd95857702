/*
 * Renders a DXF or DWG drawing into an offscreen GDI+ bitmap and hands it to WPF as a frozen
 * BitmapSource. LoadDXF reads the file, builds drawables and measures the model bounds. Draw then
 * maps those bounds to the screen using the layout renderer's zoom and centre plus the Scale,
 * XOffset and YOffset properties. Draw and RenderAreaForReport share one Bitmap and its Graphics,
 * which BuildRenderTarget rebuilds only when the clamped size changes. DisplayBounds feeds
 * renderSize, SetBackgroundState swaps the colour preset and redraws, and UnLoad releases the GDI+
 * objects until a later load or background change recreates them.
 */
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using NLog;
using Milabex.Core;
using Milabex.WPF.Services;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WW.Cad.Drawing;
using WW.Cad.Drawing.GDI;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Tables;
using WW.Math;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ZENRITIX.CoreModules.Graphics
{
    public class DXFRenderer
    {
        /// <summary>
        /// Drawing read by LoadDXF; while it is null SetBackgroundState does nothing and
        /// GetDxfBounds returns Rect.Empty.
        /// </summary>
        private DxfModel model;
        /// <summary>
        /// Drawing engine that holds the model's drawables; CreateGDIGraphics replaces it, so
        /// CreateDrawables must run again on each new instance before anything is drawn.
        /// </summary>
        private GDIGraphics3D gdiGraphics;
        /// <summary>
        /// Model extents filled in by BoundingBox in LoadDXF, in the drawing's own coordinates
        /// before Scale and the offsets are applied.
        /// </summary>
        private Bounds3D modelBounds;
        private BitmapSource bitmapSource;
        private double scale = 1.0;
        /// <summary>
        /// Limits applied by BuildRenderTarget to each bitmap side: any side above 4096 becomes
        /// 4096 and any side below 256 becomes 256.
        /// </summary>
        private const int MAX_TEXTURE_SIZE = 4096;
        private const int MIN_TEXTURE_SIZE = 256;
        private Logger logger = LogManager.GetLogger("DXFRenderer");
        /// <summary>
        /// Offsets are multiplied by 1000 wherever they are used, so an XOffset of 0.25 shifts the
        /// drawing by 250 screen units.
        /// </summary>
        private double xOffset = 0;
        private double yOffset = 0;
        /// <summary>
        /// Offscreen target shared by Draw and RenderAreaForReport; graphics draws into this bitmap
        /// and is disposed and recreated together with it.
        /// </summary>
        private Bitmap gdiBitmap;
        private System.Drawing.Graphics graphics;
        private Rect displayBounds;
        private Rect scaledDisplayBounds;
        /// <summary>
        /// Size the drawing rectangle is built from: the display size divided by zoom after
        /// DisplayBounds is set, or the requested image size after RenderAreaForReport.
        /// </summary>
        private Size renderSize;
        /// <summary>
        /// Width and height of modelBounds, which Draw uses to centre the drawing.
        /// </summary>
        private Size modelSize;
        private LayoutManager layoutManager;
        private MeasurementUnit measurementUnit;

        public DXFRenderer(LayoutManager layoutManager)
        {
            logger.Trace("DXFRenderer()");
            Console.WriteLine("Creating DXF Renderer");
            this.layoutManager = layoutManager;
        }

        /// <summary>
        /// Releases the HBITMAP handle that Bitmap.GetHbitmap creates, once the BitmapSource has
        /// been built from it.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        public Bounds3D ModelBounds { get { return modelBounds; } }

        public MeasurementUnit MeasurementUnit
        {
            get { return measurementUnit; }

            set
            {
                measurementUnit = value;
            }
        }

        public double Scale { get { return scale; } set { scale = value; } }

        public double XOffset { get { return xOffset; } set { xOffset = value; } }

        public double YOffset { get { return yOffset; } set { yOffset = value; } }

        /// <summary>
        /// Releases the GDI+ bitmap and drawing surface and drops the engine and the last image;
        /// model, bounds and settings stay, so the next LoadDXF or SetBackgroundState rebuilds
        /// everything.
        /// </summary>
        public void UnLoad()
        {
            gdiGraphics = null;
            bitmapSource = null;
            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }
            if (gdiBitmap != null)
            {
                gdiBitmap.Dispose();
            }
            gdiBitmap = null;
        }

        /// <summary>
        /// Switches between the white and black background presets; a fresh engine has no
        /// drawables, so the loaded model is turned into drawables again before redrawing. Model
        /// bounds are not recalculated here.
        /// </summary>
        public void SetBackgroundState(bool backgroundInverted)
        {
            if (model != null)
            {
                //reconstruct the GDI Graphics
                this.CreateGDIGraphics(backgroundInverted);
                // The bitmap only needs building when UnLoad has released it or none has been
                // created yet.
                if (gdiBitmap == null)
                {
                    this.BuildRenderTarget();
                }
                gdiGraphics.CreateDrawables(model);
                this.Draw();
            }
        }

        /// <summary>
        /// A true backgroundInverted picks the white-background preset and false picks the black
        /// one; the cloned preset is then set to 96 DPI, a default line weight of 1, no line types
        /// and spatial filtering.
        /// </summary>
        private void CreateGDIGraphics(bool backgroundInverted)
        {
            Console.WriteLine("DXFRenderer:CreateGDIGraphics");
            GraphicsConfig config = null;
            if (backgroundInverted)
            {
                config = (GraphicsConfig)(GraphicsConfig.WhiteBackgroundCorrectForBackColor.Clone());
            }
            else
            {
                config = (GraphicsConfig)(GraphicsConfig.BlackBackgroundCorrectForBackColor.Clone());
            }
            config.UseSpatialFilters = true;

            config.ApplyLineType = false;
            config.DefaultLineWeight = 1;
            config.DotsPerInch = 96;
            config.TryDrawingTextAsText = false; //avoid invisible text bubbles that catch clicks!
            gdiGraphics = new GDIGraphics3D(config);
        }

        /// <summary>
        /// Runs only from LoadDXF when no engine exists; the empty bounds set here are replaced
        /// once the file has been read.
        /// </summary>
        private void InitializeGDIGraphics(bool backgroundInverted)
        {
            //construct the GDI Graphics once
            this.CreateGDIGraphics(backgroundInverted);

            if (gdiBitmap == null)
            {
                this.BuildRenderTarget();
            }
            modelBounds = new Bounds3D();
        }

        //returns the bounds of the DXF in pixels in screen-space.
        public Rect GetDxfBounds()
        {
            // Corners are scaled, shifted by the offsets times 1000, and Y is negated to match the
            // mirrored Y scaling in Draw; Rect puts the swapped corners in order. Example: corner
            // (10, 20), scale 2, offsets 0.1 and 0.2 gives (120, -240).
            if (model != null)
            {
                Bounds3D dxfBounds = this.modelBounds;

                //convert the mm bounds into pixels
                double xOff = xOffset * 1000;
                double yOff = yOffset * 1000;

                Point p1 = new Point(dxfBounds.Corner1.X * scale + xOff, -dxfBounds.Corner1.Y * scale - yOff);
                Point p2 = new Point(dxfBounds.Corner2.X * scale + xOff, -dxfBounds.Corner2.Y * scale - yOff);
                return new Rect(p1, p2);
            }
            else
            {
                return Rect.Empty;
            }
        }

        /// <summary>
        /// Gets the file path from the file manager service and uses DwgReader only when the
        /// attachment's Name is exactly "DWGAttachment", otherwise DxfReader. Failures are shown to
        /// the user, not thrown; a failure while reading leaves the previous model loaded.
        /// </summary>
        public void LoadDXF(Attachment dxfAttachment, bool backgroundInverted, bool draw = true)
        {
            try
            {
                if (gdiGraphics == null)
                {
                    this.InitializeGDIGraphics(backgroundInverted);
                }

                var path = ServiceManager.GetService<IFileManagerService>().GetAttachmentPath(dxfAttachment);

                if (dxfAttachment.Name == "DWGAttachment")
                {
                    this.model = DwgReader.Read(path);
                }
                else
                {
                    this.model = DxfReader.Read(path);
                }

                // Drawables must exist before BoundingBox can measure them, so this order matters;
                // modelSize is then the distance between the two corners.
                gdiGraphics.CreateDrawables(this.model);
                this.modelBounds = new Bounds3D();
                gdiGraphics.BoundingBox(this.modelBounds);
                this.modelSize = new Size(modelBounds.Corner2.X - modelBounds.Corner1.X, modelBounds.Corner2.Y - modelBounds.Corner1.Y);

                // Passing draw as false loads and measures the file without producing an image,
                // leaving the caller to call Draw later.
                if (draw)
                {
                    this.Draw();
                }
            }
            catch (Exception ex)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowException("Unable to load DXF/DWG diagram!", ex, true);
            }
        }

        public BitmapSource BitmapSource => bitmapSource;

        /// <summary>
        /// Renders the whole model into the shared bitmap for the current view and replaces
        /// BitmapSource. Zoom and centre are read from the layout manager's renderer on every call;
        /// an exception is only traced, not rethrown.
        /// </summary>
        public void Draw()
        {
            try
            {
                double zoom = layoutManager.Renderer.DisplayZoom;
                Point center = layoutManager.Renderer.DisplayCenter;

                if (gdiGraphics != null)
                {
                    graphics.Clear(Color.Transparent);

                    // The rectangle ends one pixel short of renderSize, e.g. 0 to 799 for a width
                    // of 800; it comes from renderSize, not from the clamped bitmap size.
                    Rectangle dc = new Rectangle(0, 0, (int)renderSize.Width - 1, (int)renderSize.Height - 1);

                    //gradually correct to make sure we have the correct screen coordinates
                    double ox = ((-modelSize.Width * scale / 2) + center.X - displayBounds.Width / 2.0 - xOffset * 1000) / zoom;
                    // ox and oy place the model's centre relative to the display centre in
                    // unzoomed units. Example: model width 100, scale 2, centre X 500, display
                    // width 800, XOffset 0 and zoom 1 gives ox = -100 + 500 - 400 = 0.
                    double oy = ((modelSize.Height * scale / 2) + center.Y - displayBounds.Height / 2.0 + yOffset * 1000) / zoom;

                    // Combines centring the model by half its size, Scale with Y mirrored, the
                    // 1/zoom factor and the (-ox, -oy) shift into one transform, replacing
                    // whatever RenderAreaForReport last set.
                    gdiGraphics.To2DTransform =
                      WW.Math.Transformation4D.Translation(-ox, -oy, 0) *
                      WW.Math.Transformation4D.Scaling(1 / zoom) *
                      WW.Math.Transformation4D.Scaling(this.scale, -this.scale, this.scale) *
                      WW.Math.Transformation4D.Translation(-modelSize.Width / 2, -modelSize.Height / 2, 0);

                    gdiGraphics.Draw(graphics, dc);

                    // GetHbitmap creates a new GDI handle that DeleteObject frees once the
                    // BitmapSource exists; freezing makes the image read-only so other threads can
                    // use it.
                    var bitMapPtr = gdiBitmap.GetHbitmap();
                    bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(bitMapPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(bitMapPtr);
                    bitmapSource.Freeze();
                }
            }
            catch (Exception ex)
            {
                logger.Trace(ex.Message);
            }
        }

        /// <summary>
        /// Renders the given screen-space area into an image of the requested pixel size and
        /// returns it, or null when no engine exists. It resets renderSize and the shared bitmap,
        /// so later Draw calls use this image size until DisplayBounds is set again.
        /// </summary>
        public BitmapSource RenderAreaForReport(Rect area, int imageWidth, int imageHeight)
        {
            if (gdiGraphics != null)
            {
                Rect modelBounds = area;
                Point modelCenter = modelBounds.GetCenter().InvertY();
                Size displaySize = modelBounds.Size;

                Size pictureSize = new Size(imageWidth, imageHeight);

                double rx = displaySize.Width / pictureSize.Width;
                double ry = displaySize.Height / pictureSize.Height;
                // maxR is the larger of the two area-to-image ratios, so the whole area fits with
                // its aspect ratio kept; rdx and rdy are the leftover space, split evenly on both
                // sides. Example: a 200 by 100 area into 400 by 400 pixels gives maxR 0.5, rw = rh
                // = 200, rdx 0 and rdy 100, so 50 units pad the top and the bottom.
                double maxR = Math.Max(rx, ry);

                double rw = imageWidth * maxR;
                double rh = imageHeight * maxR;

                double rdx = rw - modelBounds.Width;
                double rdy = rh - modelBounds.Height;

                double rs = maxR;
                //resize the actual render size
                renderSize = pictureSize;
                // The bitmap is clamped to 256 to 4096 pixels per side, so requested sizes outside
                // that range produce a bitmap of a different size.
                this.BuildRenderTarget();

                graphics.Clear(Color.Transparent);

                Rectangle dc = new Rectangle(0, 0, (int)renderSize.Width - 1, (int)renderSize.Height - 1);

                //gradually correct to make sure we have the correct screen coordinates
                double ox = (-modelBounds.Left + rdx / 2);
                double oy = (rh + modelBounds.Top - rdy / 2);

                // Offsets use the same times-1000 factor as GetDxfBounds, with Y negated for the
                // mirrored axis; the translations and the scale are all divided by rs so that area
                // units become image pixels.
                double dxfOffsetX = xOffset * 1000;
                double dxfOffsetY = -yOffset * 1000;

                gdiGraphics.To2DTransform =
                   WW.Math.Transformation4D.Translation(dxfOffsetX / rs, dxfOffsetY / rs, 0) *
                   WW.Math.Transformation4D.Translation(ox / rs, oy / rs, 0)
                  * WW.Math.Transformation4D.Scaling(this.scale / rs, -this.scale / rs, 1);

                gdiGraphics.Draw(graphics, dc);

                var bitMapPtr = gdiBitmap.GetHbitmap();
                // A local image is returned; the BitmapSource property shown on screen is left
                // unchanged.
                var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(bitMapPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(bitMapPtr);
                bitmapSource.Freeze();
                return bitmapSource;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Turns the display size into a render size by dividing by the zoom from the layout
        /// settings, e.g. 800 by 600 at zoom 2 gives 400 by 300; the bitmap itself is resized only
        /// on the next BuildRenderTarget call.
        /// </summary>
        private void RecalculateBounds()
        {
            double zoom = this.layoutManager.Settings.DisplayZoom;
            Point center = this.layoutManager.Settings.DisplayCenter;
            this.scaledDisplayBounds = new Rect(this.displayBounds.Left, -this.displayBounds.Bottom, this.displayBounds.Width, this.displayBounds.Height);
            this.renderSize = new Size(this.displayBounds.Width / zoom, this.displayBounds.Height / zoom);
        }

        public Rect DisplayBounds
        {
            get
            {
                return displayBounds;
            }
            set
            {
                displayBounds = value;
                this.RecalculateBounds();
            }
        }
        /// <summary>
        /// Derives the bitmap size from renderSize: a side that is not positive becomes 1, then
        /// each side is clamped to 256 to 4096, so 5000 by 0 becomes 4096 by 256. The bitmap and
        /// its Graphics are replaced only when that size differs from the current bitmap, and both
        /// old objects are disposed first.
        /// </summary>
        public void BuildRenderTarget()
        {
            int width = renderSize.Width > 0 ? (int)renderSize.Width : 1;
            int height = renderSize.Height > 0 ? (int)renderSize.Height : 1;
            if (width > MAX_TEXTURE_SIZE)
            {
                width = MAX_TEXTURE_SIZE;
            }
            if (height > MAX_TEXTURE_SIZE)
            {
                height = MAX_TEXTURE_SIZE;
            }

            if (width < MIN_TEXTURE_SIZE)
            {
                width = MIN_TEXTURE_SIZE;
            }
            if (height < MIN_TEXTURE_SIZE)
            {
                height = MIN_TEXTURE_SIZE;
            }

            if (gdiBitmap == null || gdiBitmap.Width != width || gdiBitmap.Height != height)
            {
                if (gdiBitmap != null)
                {
                    gdiBitmap.Dispose();
                }

                if (graphics != null)
                {
                    graphics.Dispose();
                }
                gdiBitmap = new Bitmap(width, height);
                graphics = System.Drawing.Graphics.FromImage(gdiBitmap);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            }
        }
    }
}
