/*
 * Groups a Direct3D 11 color texture and its render-target and shader-resource views, plus an
 * optional depth-stencil texture and view, into one disposable object tagged with its size.
 */
using System;
using System.Windows;
using SharpDX.Direct3D11;

namespace ZENRITIX.Framework.Graphics;

public class Texture : IDisposable
{
	internal SharpDX.Direct3D11.Texture2D internalTexture;
	internal SharpDX.Direct3D11.RenderTargetView internalRenderTargetView;
	internal SharpDX.Direct3D11.ShaderResourceView internalShaderResourceView;
	internal SharpDX.Direct3D11.Texture2D internalDepthStencilTexture;
	internal SharpDX.Direct3D11.DepthStencilView internalDepthStencilView;
		
	public Size Size { get; private set; }

	public Texture(Size size)
	{
		this.Size = size;
    }

	/// <summary>
	/// Each group is freed only if its texture is set, and its views must then exist as well; the
	/// fields are nulled, so a second Dispose does nothing.
	/// </summary>
	public void Dispose()
	{
		if (internalTexture != null)
		{
			internalTexture.Dispose();
			internalRenderTargetView.Dispose();
			internalShaderResourceView.Dispose();
			internalTexture = null;
			internalRenderTargetView = null;
			internalShaderResourceView = null;
		}

		if (internalDepthStencilTexture != null)
		{
			internalDepthStencilTexture.Dispose();
			internalDepthStencilView.Dispose();
			internalDepthStencilTexture = null;
			internalDepthStencilView = null;
        }
    }
}
