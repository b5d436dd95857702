/*
 * Stand-in for the scene's Direct3D 11 device layer (a renderer, not rebuilt here: Direct3D does not
 * run on this machine). It has the members the scene, meshes and effects call; it creates no device,
 * keeps the viewport and render target it is given, hands out unbacked textures and draws nothing.
 */
using System;
using SharpDX.Direct3D11;

namespace ZENRITIX.Framework.Graphics
{
    public class GraphicsDevice : IDisposable
    {
        public Device DX11Device { get; protected set; }
        public DeviceContext DX11DeviceContext { get; protected set; }
        public SharpDX.ComObject DX9Device { get; protected set; }

        public RawViewportf Viewport { get; private set; }
        public Texture RenderTarget { get; private set; }
        public BlendStateCollection BlendStates { get; } = new BlendStateCollection();
        public BlendState ActiveBlendState { get; private set; }

        public Texture CreateTexture(System.Windows.Size size, TextureUsage usage, bool sharedResource = false, bool canDisposeTexture2D = false)
        {
            return new Texture(size);
        }

        /// <summary>
        /// A float render target for scan data.
        /// </summary>
        public Texture CreateDataTexture(System.Windows.Size size)
        {
            return new Texture(size);
        }

        /// <summary>
        /// The shader view of a float data texture; without a device there is none to make, so null.
        /// </summary>
        public ShaderResourceView CreateDataTexture(int width, int height, byte[] data)
        {
            return null;
        }

        public void CreateD2DRenderTarget(Texture texture)
        {
        }

        /// <summary>
        /// The HLSL source of an effect shipped with the assembly, or null when it is not there.
        /// </summary>
        public string GetResourceEffect(string name)
        {
            using (System.IO.Stream stream = typeof(GraphicsDevice).Assembly.GetManifestResourceStream(typeof(GraphicsDevice).Namespace + "." + name))
            {
                return stream == null ? null : new System.IO.StreamReader(stream).ReadToEnd();
            }
        }

        public void SetViewport(RawViewportf viewport)
        {
            Viewport = viewport;
        }

        public void SetRenderTarget(Texture renderTarget)
        {
            RenderTarget = renderTarget;
        }

        public void SetBlendState(BlendState blendState)
        {
            ActiveBlendState = blendState;
        }

        public void BeginScanRendering(Texture renderTarget)
        {
            RenderTarget = renderTarget;
        }

        public void EndScanRendering()
        {
            ActiveBlendState = BlendStates.DefaultBlendState;
        }

        public void DrawScan(ShaderResourceView data, Matrix worldViewProjection, float rangeMin, float rangeMax, int renderRawValues, int hideZeroValues, float dataMultiplier)
        {
        }

        public void BindEffect(IEffect effect, InputElement[] inputElements)
        {
        }

        public void BeginMeshRendering()
        {
        }

        public void EndMeshRendering()
        {
        }

        public void Clear(Texture renderTarget, SharpDX.Color4 color)
        {
        }

        public void ClearDepthStencil(Texture renderTarget)
        {
        }

        public void Draw(int vertexCount, ShaderResourceView shadowMap)
        {
        }

        public void DrawIndexed(int indexCount, ShaderResourceView shadowMap)
        {
        }

        public void Flush()
        {
        }

        public void CopyToSharedTexture(Texture source, Texture sharedTexture)
        {
        }

        public void BindTextureToDXImageSource(Texture texture, Milabex.Graphics.DirectX.DXImageSource imageSource)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The blend states scan rendering picks from: minimum, overlay and maximum of the drawn values.
    /// Without a device they are not created.
    /// </summary>
    public class BlendStateCollection
    {
        public BlendState MinBlendState { get; internal set; }
        public BlendState DefaultBlendState { get; internal set; }
        public BlendState MaxBlendState { get; internal set; }
    }
}
