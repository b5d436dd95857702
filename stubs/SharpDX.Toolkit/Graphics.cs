// Stand-in for SharpDX.Toolkit (a Direct3D 11 renderer, not served): device, textures, render
// targets, effects and states with the members the code calls. No GPU is driven: textures keep
// their size and format, drawing does nothing.
using System;
using System.Collections.Generic;
using SharpDX.Direct3D11;

namespace SharpDX.Toolkit
{
    internal static class NamespaceMarker { }
}

namespace SharpDX.Toolkit.Content
{
    public partial class ContentManager
    {
        private readonly Dictionary<string, object> assets = new Dictionary<string, object>();

        /// <summary>Loads an asset by name; effects load as parameter holders (no shader runs), image files as textures
        /// (names written with '\' on Windows: System.Drawing opens files natively, where MONO_IOMAP does not map them).</summary>
        public T Load<T>(string assetName)
        {
            object asset;
            if (!assets.TryGetValue(assetName, out asset))
            {
                if (typeof(SharpDX.Toolkit.Graphics.Texture2DBase).IsAssignableFrom(typeof(T)))
                    asset = SharpDX.Toolkit.Graphics.Texture2D.Load(null, assetName.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                else if (typeof(T) != typeof(SharpDX.Toolkit.Graphics.Effect))
                    throw new NotSupportedException("The renderer stand-in loads effects and image files only: " + assetName);
                else
                    asset = new SharpDX.Toolkit.Graphics.Effect(assetName);
                assets[assetName] = asset;
            }
            return (T)asset;
        }
    }
}

namespace SharpDX.Toolkit.Graphics
{
    [Flags]
    public enum TextureFlags
    {
        None = 0,
        ShaderResource = 1,
        RenderTarget = 2,
        UnorderedAccess = 4,
    }

    public partial struct PixelFormat
    {
        private readonly SharpDX.DXGI.Format format;

        private PixelFormat(SharpDX.DXGI.Format format)
        {
            this.format = format;
        }

        public static implicit operator SharpDX.DXGI.Format(PixelFormat from) { return from.format; }
        public static implicit operator PixelFormat(SharpDX.DXGI.Format from) { return new PixelFormat(from); }

        public static class R32
        {
            public static readonly PixelFormat Float = new PixelFormat(SharpDX.DXGI.Format.R32_Float);
        }

        public static class B8G8R8A8
        {
            public static readonly PixelFormat UNorm = new PixelFormat(SharpDX.DXGI.Format.B8G8R8A8_UNorm);
        }
    }

    public class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }

        public bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }

    public partial class Texture2DBase : GraphicsResource
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
    }

    public partial class Texture2D : Texture2DBase
    {
        protected Texture2D(GraphicsDevice device, int width, int height, PixelFormat format, TextureFlags flags)
        {
            GraphicsDevice = device;
            Width = width;
            Height = height;
            Format = format;
            Flags = flags;
        }

        public PixelFormat Format { get; }
        public TextureFlags Flags { get; }

        public static Texture2D New<T>(GraphicsDevice device, int width, int height, PixelFormat format, T[] textureData,
            TextureFlags flags = TextureFlags.ShaderResource, ResourceUsage usage = ResourceUsage.Immutable) where T : struct
        {
            var texture = new Texture2D(device, width, height, format, flags);
            if (textureData != null)
                texture.SetData(textureData);
            return texture;
        }
    }

    public partial class RenderTarget2D : Texture2D
    {
        private RenderTarget2D(GraphicsDevice device, int width, int height, PixelFormat format, TextureFlags flags)
            : base(device, width, height, format, flags)
        {
        }

        public static RenderTarget2D New(GraphicsDevice device, int width, int height, PixelFormat format,
            TextureFlags flags = TextureFlags.RenderTarget | TextureFlags.ShaderResource)
        {
            return new RenderTarget2D(device, width, height, format, flags);
        }
    }

    public partial class Buffer : GraphicsResource
    {
    }

    public partial class BlendState { }
    public class DepthStencilState { }
    public class RasterizerState { }
    public class SamplerState { }

    public partial class BlendStateCollection { public BlendState Default { get; } = new BlendState(); }
    public partial class DepthStencilStateCollection { public DepthStencilState Default { get; } = new DepthStencilState(); }
    public class RasterizerStateCollection { public RasterizerState CullNone { get; } = new RasterizerState(); }

    public partial class SamplerStateCollection
    {
        public SamplerState LinearClamp { get; } = new SamplerState();
        public SamplerState PointClamp { get; } = new SamplerState();
    }

    public class PrimitiveQuad
    {
        public void Draw() { }
    }

    public partial class GraphicsDevice : IDisposable
    {
        public BlendStateCollection BlendStates { get; } = new BlendStateCollection();
        public DepthStencilStateCollection DepthStencilStates { get; } = new DepthStencilStateCollection();
        public RasterizerStateCollection RasterizerStates { get; } = new RasterizerStateCollection();
        public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
        public PrimitiveQuad Quad { get; } = new PrimitiveQuad();

        public RenderTarget2D[] RenderTargets { get; private set; } = new RenderTarget2D[0];
        public ViewportF[] Viewports { get; private set; } = new ViewportF[0];

        public void SetRenderTargets(params RenderTarget2D[] renderTargets) { RenderTargets = renderTargets; }
        public void SetViewports(params ViewportF[] viewports) { Viewports = viewports; }
        public void Clear(RenderTarget2D renderTarget, Color4 color) { }
        public void SetBlendState(BlendState blendState) { }
        public void SetDepthStencilState(DepthStencilState depthStencilState) { }
        public void SetRasterizerState(RasterizerState rasterizerState) { }
        public void Dispose() { }
    }

    public partial class EffectParameter
    {
        public object Resource { get; private set; }
        public object Value { get; private set; }

        public void SetResource(object resource) { Resource = resource; }
        public void SetValue<T>(T value) where T : struct { Value = value; }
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
                {
                    parameter = new EffectParameter();
                    parameters[name] = parameter;
                }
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
        public IList<EffectPass> Passes { get; } = new List<EffectPass> { new EffectPass() };
    }

    public partial class Effect : GraphicsResource
    {
        public Effect(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechnique CurrentTechnique { get; } = new EffectTechnique();
    }
}
