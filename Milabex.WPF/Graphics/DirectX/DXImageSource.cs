using System.Windows.Interop;

namespace Milabex.Graphics.DirectX
{
    /// <summary>
    /// A WPF image source over a Direct3D 9 device's surface, which a scene renderer draws into.
    /// </summary>
    public class DXImageSource : D3DImage
    {
        public DXImageSource(SharpDX.ComObject device)
        {
            Device = device;
        }

        /// <summary>The Direct3D 9 device that shares the rendered surface.</summary>
        public SharpDX.ComObject Device { get; private set; }
    }
}
