/*
 * Prebuilds two Direct3D 11 sampler states on one device and wraps each native sampler, so callers
 * choose one by field name without using SharpDX.
 */
namespace ZENRITIX.Framework.Graphics;

public struct SamplerStates
{
	public readonly SamplerState LinearWrap;
	public readonly SamplerState PointClamp;

	public SamplerStates(GraphicsDevice graphicsDevice)
	{
		// Linear filtering within and between mip levels; coordinates outside 0 to 1 repeat, so u
		// = 1.25 samples like 0.25.
		LinearWrap = new SamplerState(new SharpDX.Direct3D11.SamplerState(graphicsDevice.DX11Device, new SharpDX.Direct3D11.SamplerStateDescription()
		{
			AddressU = SharpDX.Direct3D11.TextureAddressMode.Wrap,
			AddressV = SharpDX.Direct3D11.TextureAddressMode.Wrap,
			AddressW = SharpDX.Direct3D11.TextureAddressMode.Wrap,
			Filter = SharpDX.Direct3D11.Filter.MinMagMipLinear,
		}));
		// Nearest-texel sampling; coordinates outside 0 to 1 stick to the edge texel.
		PointClamp = new SamplerState(new SharpDX.Direct3D11.SamplerState(graphicsDevice.DX11Device, new SharpDX.Direct3D11.SamplerStateDescription()
		{
			AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp,
			AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp,
			AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp,
			Filter = SharpDX.Direct3D11.Filter.MinMagMipPoint,
		}));
    }
}

public class SamplerState
{
	internal SharpDX.Direct3D11.SamplerState internalSamplerState;
	internal SamplerState(SharpDX.Direct3D11.SamplerState samplerState)
	{
		internalSamplerState = samplerState;
    }
}
