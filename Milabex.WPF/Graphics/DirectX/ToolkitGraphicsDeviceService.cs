using System;
using SharpDX.Toolkit.Graphics;
using Milabex.WPF.Controls;

namespace Milabex.Graphics.DirectX
{
    /// <summary>
    /// Owns the SharpDX.Toolkit graphics device that the renderers share.
    /// </summary>
    public class ToolkitGraphicsDeviceService : IDisposable
    {
        /// <summary>
        /// When set, resources are created under <see cref="ToolkitWriteableBitmapHost.RenderLock"/> instead of concurrently.
        /// </summary>
        public static bool DISABLE_CONCURRENT_RESOURCES = true;

        public ToolkitGraphicsDeviceService()
        {
            GraphicsDevice = new GraphicsDevice();
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public event EventHandler DeviceLost;

        public event EventHandler DeviceReset;

        public void Dispose()
        {
            GraphicsDevice.Dispose();
        }
    }
}
