/*
 * Prebuilds four Direct3D 11 rasterizer states on one device and wraps each native state in a
 * RasterizerState, so callers pick one without touching SharpDX. All four enable multisampling and
 * treat clockwise triangles as front faces.
 */
namespace ZENRITIX.Framework.Graphics;

public struct RasterizerStates
{
	public readonly RasterizerState CullClockwise;
	public readonly RasterizerState CullAntiClockwise;
	public readonly RasterizerState CullNone;
	public readonly RasterizerState Wireframe;

	public RasterizerStates(GraphicsDevice graphicsDevice)
	{
		// CullMode Back with clockwise front faces discards the counter-clockwise triangles.
		CullClockwise = new RasterizerState(new SharpDX.Direct3D11.RasterizerState(graphicsDevice.DX11Device, new SharpDX.Direct3D11.RasterizerStateDescription()
		{
			FillMode = SharpDX.Direct3D11.FillMode.Solid,
			CullMode = SharpDX.Direct3D11.CullMode.Back,
			IsMultisampleEnabled = true,
			IsFrontCounterClockwise = false
		}));
		// CullMode Front discards the clockwise triangles, which are the front faces here.
		CullAntiClockwise = new RasterizerState(new SharpDX.Direct3D11.RasterizerState(graphicsDevice.DX11Device, new SharpDX.Direct3D11.RasterizerStateDescription()
		{
			FillMode = SharpDX.Direct3D11.FillMode.Solid,
			CullMode = SharpDX.Direct3D11.CullMode.Front,
			IsMultisampleEnabled = true,
			IsFrontCounterClockwise = false
		}));
		CullNone = new RasterizerState(new SharpDX.Direct3D11.RasterizerState(graphicsDevice.DX11Device, new SharpDX.Direct3D11.RasterizerStateDescription()
		{
			FillMode = SharpDX.Direct3D11.FillMode.Solid,
			CullMode = SharpDX.Direct3D11.CullMode.None,
			IsMultisampleEnabled = true,
			IsFrontCounterClockwise = false
		}));
		// Draws triangle edges only, without culling, so the edges of hidden faces still appear.
		Wireframe = new RasterizerState(new SharpDX.Direct3D11.RasterizerState(graphicsDevice.DX11Device, new SharpDX.Direct3D11.RasterizerStateDescription()
		{
			FillMode = SharpDX.Direct3D11.FillMode.Wireframe,
			CullMode = SharpDX.Direct3D11.CullMode.None,
			IsMultisampleEnabled = true,
			IsFrontCounterClockwise = false
		}));
	}
}

public class RasterizerState
{
	internal SharpDX.Direct3D11.RasterizerState internalRasterizerState;
	/// <summary>
	/// Internal, so only this assembly can wrap native states.
	/// </summary>
	internal RasterizerState(SharpDX.Direct3D11.RasterizerState rasterizerState)
	{
		internalRasterizerState = rasterizerState;
	}
}
