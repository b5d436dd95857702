// Stand-in for Microsoft.Xna.Framework.Graphics and .Content (XNA 4.0, not served for net48).
// A renderer is not rebuilt here: these types only let the project's GPU path compile. Textures keep
// the data they are given; drawing does nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color, Single, Vector2, Vector4 }
    public enum DepthFormat { None, Depth16, Depth24, Depth24Stencil8 }
    public enum BufferUsage { None, WriteOnly }
    public enum PrimitiveType { TriangleList, TriangleStrip, LineList, LineStrip }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState();
        public static readonly RasterizerState CullClockwise = new RasterizerState();
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState();
    }

    public class BlendState
    {
        public static readonly BlendState Opaque = new BlendState();
        public static readonly BlendState AlphaBlend = new BlendState();
        public static readonly BlendState Additive = new BlendState();
    }

    public class GraphicsDevice : IDisposable
    {
        public RasterizerState RasterizerState { get; set; }
        public BlendState BlendState { get; set; }
        public RenderTarget2D RenderTarget { get; private set; }
        public VertexBuffer VertexBuffer { get; private set; }

        public void SetRenderTarget(RenderTarget2D renderTarget) { RenderTarget = renderTarget; }
        public void SetVertexBuffer(VertexBuffer vertexBuffer) { VertexBuffer = vertexBuffer; }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        public void Dispose() { }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }
        public void Dispose() { }
    }

    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Array data;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, false, SurfaceFormat.Color) { }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetData<T>(T[] values) where T : struct { data = (T[])values.Clone(); }

        public void GetData<T>(T[] values) where T : struct
        {
            if (data == null) return;
            Buffer.BlockCopy(data, 0, values, 0, Math.Min(Buffer.ByteLength(data), Buffer.ByteLength(values)));
        }
    }

    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format, DepthFormat depthFormat)
            : base(graphicsDevice, width, height, mipMap, format) { }
    }

    [Serializable]
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class VertexBuffer : GraphicsResource
    {
        private Array data;

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int vertexCount, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            VertexCount = vertexCount;
        }

        public int VertexCount { get; private set; }
        public void SetData<T>(T[] values) where T : struct { data = (T[])values.Clone(); }
    }

    public class EffectParameter
    {
        public object Value { get; private set; }
        public void SetValue(Texture value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(bool value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(float[] value) { Value = value; }
        public void SetValue(Vector2[] value) { Value = value; }
        public void SetValue(Vector4[] value) { Value = value; }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                    parameters[name] = parameter = new EffectParameter();
                return parameter;
            }
        }
    }

    public class EffectPass
    {
        public void Apply() { }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes { get; } = new List<EffectPass> { new EffectPass() };
    }

    public class Effect : GraphicsResource
    {
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public List<EffectTechnique> Techniques { get; } = new List<EffectTechnique> { new EffectTechnique() };
    }
}

namespace Microsoft.Xna.Framework.Content
{
    using Microsoft.Xna.Framework.Graphics;

    public class ContentManager : IDisposable
    {
        public ContentManager(IServiceProvider serviceProvider) { ServiceProvider = serviceProvider; }
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory) : this(serviceProvider) { RootDirectory = rootDirectory; }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            if (typeof(T) == typeof(Effect)) return (T)(object)new Effect();
            throw new NotSupportedException("No content pipeline here: " + assetName);
        }

        public void Dispose() { }
    }
}
