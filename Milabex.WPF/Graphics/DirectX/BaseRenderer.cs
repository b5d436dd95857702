using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using Milabex.WPF.Controls;

namespace Milabex.Graphics.DirectX
{
    /// <summary>
    /// Base of the renderers: a host attaches its graphics device; Resize makes the render target,
    /// and each frame runs Update then Draw into it.
    /// </summary>
    public abstract class BaseRenderer
    {
        public GraphicsDevice GraphicsDevice { get; private set; }

        public ContentManager Content { get; private set; }

        public RenderTarget2D RenderTarget { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Takes the graphics device of the host.
        /// </summary>
        public void Attach(RenderTargetToolkitHost host)
        {
            GraphicsDevice = host.GraphicsDeviceService.GraphicsDevice;
            Content = new ContentManager();
        }

        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Makes a render target of the new size.
        /// </summary>
        public virtual void Resize(int width, int height)
        {
            Width = width;
            Height = height;
            if (RenderTarget != null)
                RenderTarget.Dispose();
            RenderTarget = width > 0 && height > 0
                ? RenderTarget2D.New(GraphicsDevice, width, height, PixelFormat.B8G8R8A8.UNorm)
                : null;
        }

        public virtual void Update()
        {
        }

        public virtual void Draw(RenderTarget2D renderTarget)
        {
        }

        /// <summary>
        /// Renders one frame into the render target.
        /// </summary>
        public void Render()
        {
            if (RenderTarget == null)
                return;
            lock (ToolkitWriteableBitmapHost.RenderLock)
            {
                Update();
                Draw(RenderTarget);
            }
        }
    }
}
