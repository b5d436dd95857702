// Stand-in for SharpDX.Toolkit (a Direct3D 11 renderer, not served): vertex and index buffers,
// vertex layouts, the service registry and content resolvers that the layout renderer and the
// mip renderer call. Buffers keep their elements; drawing does nothing.
using System;
using System.Collections.Generic;
using SharpDX.Direct3D11;

namespace SharpDX
{
    public interface IServiceRegistry : IServiceProvider
    {
        void AddService(Type type, object provider);
    }
}

namespace SharpDX.Toolkit
{
    public class GameServiceRegistry : IServiceRegistry
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public object GetService(Type type)
        {
            object service;
            return services.TryGetValue(type, out service) ? service : null;
        }

        public void AddService(Type type, object provider) { services[type] = provider; }
    }
}

namespace SharpDX.Toolkit.Content
{
    public interface IContentManager
    {
        T Load<T>(string assetName, object options = null);
    }

    public interface IContentResolver
    {
    }

    public class FileSystemContentResolver : IContentResolver
    {
        public FileSystemContentResolver(string rootDirectory) { RootDirectory = rootDirectory; }

        public string RootDirectory { get; }
    }

    public partial class ContentManager : IContentManager
    {
        public ContentManager() { }

        public ContentManager(IServiceRegistry services) { Services = services; }

        public IServiceRegistry Services { get; }
        public List<IContentResolver> Resolvers { get; } = new List<IContentResolver>();
        public string RootDirectory { get; set; }

        public T Load<T>(string assetName, object options) => Load<T>(assetName);
    }
}

namespace SharpDX.Toolkit.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public enum PrimitiveType
    {
        PointList,
        LineList,
        LineStrip,
        TriangleList,
        TriangleStrip
    }

    public struct VertexPositionTexture
    {
        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }

        public Vector3 Position;
        public Vector2 TextureCoordinate;
    }

    public class Buffer<T> : Buffer where T : struct
    {
        internal Buffer(T[] data) { Data = (T[])data.Clone(); }

        public T[] Data { get; }
        public int ElementCount => Data.Length;
    }

    public partial class Buffer
    {
        public static class Vertex
        {
            public static Buffer<T> New<T>(GraphicsDevice device, T[] data, ResourceUsage usage = ResourceUsage.Default) where T : struct => new Buffer<T>(data);
        }

        public static class Index
        {
            public static Buffer<T> New<T>(GraphicsDevice device, T[] data, ResourceUsage usage = ResourceUsage.Default) where T : struct => new Buffer<T>(data);
        }
    }

    public class VertexInputLayout
    {
        public static VertexInputLayout FromBuffer<T>(int slot, Buffer<T> buffer) where T : struct => new VertexInputLayout();
    }

    public partial class GraphicsDevice
    {
        public void SetVertexBuffer<T>(Buffer<T> buffer) where T : struct { }
        public void SetIndexBuffer(Buffer buffer, bool is32Bit, int offset) { }
        public void SetVertexInputLayout(VertexInputLayout layout) { }
        public void SetViewport(ViewportF viewport) { SetViewports(viewport); }
        public void ResetTargets() { SetRenderTargets(); }
        public void DrawIndexed(PrimitiveType primitiveType, int indexCount) { }
    }
}
