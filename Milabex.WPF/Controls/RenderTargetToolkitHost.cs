using Milabex.Graphics.DirectX;

namespace Milabex.WPF.Controls
{
    /// <summary>
    /// An off-screen host: renderers attached to it draw into their own render target on the shared device
    /// (the layout and report renderers).
    /// </summary>
    public class RenderTargetToolkitHost
    {
        public RenderTargetToolkitHost(ToolkitGraphicsDeviceService graphicsDeviceService)
        {
            GraphicsDeviceService = graphicsDeviceService;
        }

        public ToolkitGraphicsDeviceService GraphicsDeviceService { get; private set; }
    }
}
