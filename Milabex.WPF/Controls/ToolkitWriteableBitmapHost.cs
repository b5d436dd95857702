using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Milabex.Graphics.DirectX;

namespace Milabex.WPF.Controls
{
    /// <summary>
    /// Shows a renderer on screen: sizes the renderer to the control and renders a frame on each WPF frame.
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
            if (renderer != null)
                renderer.Render();
        }
    }
}
