/*
 * Contract for a view that holds an IContentContainer through a single read-write property.
 * Through that container it can reach the showing, closing and regenerating of the content window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.Devices;
using System.Drawing.Imaging;
using SharpDX.Direct3D;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D11;
using SW = Milabex.Graphics.DirectX;
using ZENRITIX.CoreModules.Localization;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using Milabex.Core.Logging;
using Milabex.Core.Extensions;
using ZENRITIX.Framework;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Media;
using ZENRITIX.Data.EF;
using PixelFormat = SharpDX.DXGI.Format;
using PixelFormat2 = System.Drawing.Imaging.PixelFormat;
using Milabex.Graphics.DirectX;
using ZENRITIX.CoreModules.Rendering;

namespace ZENRITIX.CoreModules.ViewModels
{
    public interface IContentView
    {
        /// <summary>
        /// The setter is public, so any caller can assign or replace the container after
        /// construction.
        /// </summary>
        IContentContainer ContentContainer { get; set; }
    }
}
