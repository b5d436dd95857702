/*
 * Declares an empty implementation of INewGraphicsDeviceService that holds no state and adds no
 * members.
 */
using ZENRITIX.Core.Services;
using System.Windows;
using System.Windows.Interop;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace ZENRITIX.CoreModules.Services
{
    public class GraphicsDeviceService : INewGraphicsDeviceService
    {
        public GraphicsDeviceService()
        {
            
        }
    }
}
