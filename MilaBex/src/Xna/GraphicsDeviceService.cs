using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace MilaBex.Xna
{
    /// <summary>
    /// Shares one graphics device among the users of a window handle: AddRef creates it for the
    /// first user and counts the others.
    /// </summary>
    public class GraphicsDeviceService : IGraphicsDeviceService
    {
        private static GraphicsDeviceService instance;
        private static int referenceCount;

        private GraphicsDeviceService(IntPtr windowHandle, int width, int height)
        {
            GraphicsDevice = new GraphicsDevice();
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public static GraphicsDeviceService AddRef(IntPtr windowHandle, int width, int height)
        {
            if (referenceCount++ == 0)
                instance = new GraphicsDeviceService(windowHandle, width, height);
            return instance;
        }
    }

    /// <summary>
    /// A service provider holding services by type.
    /// </summary>
    public class ServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public ServiceContainer(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            services.TryGetValue(serviceType, out service);
            return service;
        }
    }
}
