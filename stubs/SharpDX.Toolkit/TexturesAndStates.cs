// Stand-in for SharpDX.Toolkit (not served): texture data, extra creation forms, states, the sprite
// batch and device calls the layout renderers (ZENRITIX.CoreModules Graphics) make. Textures keep the
// data set on them in memory (so read-back returns what was written); nothing is drawn.
using System;
using System.Collections.Generic;
using SharpDX.Direct3D11;

namespace SharpDX.Toolkit.Graphics
{
    public partial struct PixelFormat
    {
        public static class R8G8B8A8
        {
            public static readonly PixelFormat UNorm = new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm);
        }
    }

    public partial class Texture2DBase
    {
        private Array data;

        /// <summary>Keeps a copy of the texel data.</summary>
        public void SetData<T>(T[] toData) where T : struct
        {
            data = (T[])toData.Clone();
        }

        public void SetData<T>(T[] toData, int arraySlice, int mipSlice) where T : struct
        {
            SetData(toData);
        }

        /// <summary>The texel data last set; asked as another element type, its bytes read as that type.</summary>
        public T[] GetData<T>() where T : struct
        {
            var stored = data as T[];
            if (stored != null)
                return (T[])stored.Clone();
            var result = new T[Math.Max(0, Width * Height)];
            if (data != null)
            {
                // Byte-wise, as the element types may be structs (e.g. Color), which Buffer.BlockCopy refuses.
                var from = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
                var to = System.Runtime.InteropServices.GCHandle.Alloc(result, System.Runtime.InteropServices.GCHandleType.Pinned);
                try
                {
                    Utilities.CopyMemory(to.AddrOfPinnedObject(), from.AddrOfPinnedObject(), Math.Min(
                        data.Length * System.Runtime.InteropServices.Marshal.SizeOf(data.GetType().GetElementType()), result.Length * Utilities.SizeOf<T>()));
                }
                finally
                {
                    from.Free();
                    to.Free();
                }
            }
            return result;
        }

        public T[] GetData<T>(int arraySlice, int mipSlice = 0) where T : struct
        {
            return GetData<T>();
        }

        public bool GetData<T>(T[] toData) where T : struct
        {
            var stored = data as T[];
            if (stored == null)
            {
                Array.Clear(toData, 0, toData.Length);
                return false;
            }
            Array.Copy(stored, toData, Math.Min(stored.Length, toData.Length));
            return true;
        }
    }

    public partial class Texture2D
    {
        public static Texture2D New(GraphicsDevice device, int width, int height, PixelFormat format,
            TextureFlags flags = TextureFlags.ShaderResource, int mipCount = 1, ResourceUsage usage = ResourceUsage.Default)
        {
            return new Texture2D(device, width, height, format, flags);
        }
    }

    public partial class RenderTarget2D
    {
        public static RenderTarget2D New(GraphicsDevice device, int width, int height, PixelFormat format, TextureFlags flags, int arraySize)
        {
            return New(device, width, height, format, flags);
        }
    }

    public partial class BlendState
    {
        public BlendStateDescription Description { get; private set; }

        public static BlendState New(GraphicsDevice device, BlendStateDescription description)
        {
            return new BlendState { Description = description };
        }

        public static BlendState New(GraphicsDevice device, RenderTargetBlendDescription description)
        {
            var full = BlendStateDescription.Default();
            full.RenderTarget[0] = description;
            return new BlendState { Description = full };
        }
    }

    public partial class BlendStateCollection
    {
        public BlendState Opaque { get; } = new BlendState();
        public BlendState AlphaBlend { get; } = new BlendState();
        public BlendState NonPremultiplied { get; } = new BlendState();
        public BlendState Additive { get; } = new BlendState();
    }

    public partial class DepthStencilStateCollection
    {
        public DepthStencilState None { get; } = new DepthStencilState();
    }

    public partial class Effect
    {
        private IList<EffectTechnique> techniques;

        public IList<EffectTechnique> Techniques
        {
            get { return techniques ?? (techniques = new List<EffectTechnique> { CurrentTechnique }); }
        }
    }

    public partial class GraphicsDevice
    {
        public void Clear(Color4 color) { }
        public void ClearState() { }
        public void Flush() { }
        public void SetViewport(float x, float y, float width, float height) { SetViewports(new ViewportF(x, y, width, height)); }
        public void SetIndexBuffer(Buffer buffer, bool is32Bit) { SetIndexBuffer(buffer, is32Bit, 0); }
        public void SetDepthStencilState(DepthStencilState depthStencilState, int stencilReference) { SetDepthStencilState(depthStencilState); }
    }

    /// <summary>Batches textured rectangles (draws nothing here).</summary>
    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice device)
        {
            GraphicsDevice = device;
        }

        public void Begin() { }
        public void Draw(Texture2D texture, RectangleF destinationRectangle, Color color) { }
        public void End() { }
    }
}
