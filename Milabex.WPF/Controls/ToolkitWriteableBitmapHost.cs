using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Milabex.Graphics.DirectX;

namespace Milabex.WPF.Controls
{
    /// <summary>
    /// Shows a renderer on screen: sizes the renderer to the control, renders a frame on each WPF frame
    /// and copies the render target into the bitmap the image shows.
    /// The first instance creates the device that every renderer shares.
    /// </summary>
    public class ToolkitWriteableBitmapHost : Image
    {
        public static readonly DependencyProperty RendererProperty = DependencyProperty.Register(
            "Renderer", typeof(BaseRenderer), typeof(ToolkitWriteableBitmapHost), new PropertyMetadata(null, OnRendererChanged));

        /// <summary>
        /// Taken while a renderer draws or creates resources on the shared device.
        /// </summary>
        public static readonly object RenderLock = new object();

        private static ToolkitGraphicsDeviceService graphicsDeviceService;

        private WriteableBitmap bitmap;

        public ToolkitWriteableBitmapHost()
        {
            lock (RenderLock)
            {
                if (graphicsDeviceService == null)
                    graphicsDeviceService = new ToolkitGraphicsDeviceService();
            }
            SizeChanged += (s, e) => ResizeRenderer();
            Loaded += (s, e) => CompositionTarget.Rendering += OnRendering;
            Unloaded += (s, e) => CompositionTarget.Rendering -= OnRendering;
        }

        public static ToolkitGraphicsDeviceService GraphicsDeviceService
        {
            get { return graphicsDeviceService; }
        }

        public BaseRenderer Renderer
        {
            get { return (BaseRenderer)GetValue(RendererProperty); }
            set { SetValue(RendererProperty, value); }
        }

        private static void OnRendererChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (ToolkitWriteableBitmapHost)d;
            var renderer = e.NewValue as BaseRenderer;
            if (renderer == null)
                return;
            if (renderer.GraphicsDevice == null)
            {
                renderer.Attach(new RenderTargetToolkitHost(graphicsDeviceService));
                renderer.LoadContent();
            }
            host.ResizeRenderer();
        }

        private void ResizeRenderer()
        {
            var renderer = Renderer;
            if (renderer != null && renderer.GraphicsDevice != null)
                renderer.Resize((int)ActualWidth, (int)ActualHeight);
        }

        private void OnRendering(object sender, EventArgs e)
        {
            var renderer = Renderer;
            if (renderer == null || renderer.RenderTarget == null)
                return;
            renderer.Render();

            var target = renderer.RenderTarget;
            if (bitmap == null || bitmap.PixelWidth != target.Width || bitmap.PixelHeight != target.Height)
            {
                bitmap = new WriteableBitmap(target.Width, target.Height, 96, 96, PixelFormats.Bgra32, null);
                Source = bitmap;
            }
            lock (RenderLock)
                bitmap.WritePixels(new Int32Rect(0, 0, target.Width, target.Height), target.GetData<int>(), target.Width * 4, 0);
        }
    }
}
