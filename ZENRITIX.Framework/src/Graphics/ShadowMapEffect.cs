/*
 * Compiles the VS and PS entry points of one HLSL source for shader model 5.0, creates a constant
 * buffer sized for ShadowMapEffectData and keeps the vertex shader's input signature. Load must
 * run before SetData or GetInputLayout, which use the buffer and the signature it creates.
 */
using System;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace ZENRITIX.Framework.Graphics;

public class ShadowMapEffect : IEffect
{
	SharpDX.D3DCompiler.ShaderSignature signature;
	GraphicsDevice graphicsDevice;

	public VertexShader VertexShader { get; private set; }
	public PixelShader PixelShader { get; private set; }
	public SharpDX.Direct3D11.Buffer EffectDataBuffer { get; private set; }

	public ShadowMapEffect(GraphicsDevice graphicsDevice)
	{
		this.graphicsDevice = graphicsDevice;
	}

	public void Load(string shaderCode)
	{
		var vertexShaderByteCode = ShaderBytecode.Compile(shaderCode, "VS", "vs_5_0");
		VertexShader = new VertexShader(graphicsDevice.DX11Device, vertexShaderByteCode);

		var pixelShaderByteCode = ShaderBytecode.Compile(shaderCode, "PS", "ps_5_0");
		PixelShader = new PixelShader(graphicsDevice.DX11Device, pixelShaderByteCode);

		EffectDataBuffer = new SharpDX.Direct3D11.Buffer(graphicsDevice.DX11Device, Utilities.SizeOf<ShadowMapEffectData>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

		signature = ShaderSignature.GetInputSignature(vertexShaderByteCode);
	}

	/// <summary>
	/// UpdateSubresource copies the whole struct into the buffer; T is expected to match
	/// ShadowMapEffectData's size, which the buffer was created with.
	/// </summary>
	public void SetData<T>(ref T effectData) where T : struct
	{
		graphicsDevice.DX11DeviceContext.UpdateSubresource(ref effectData, EffectDataBuffer);
	}

	/// <summary>
	/// Each call creates a new InputLayout, matched against the signature saved by Load.
	/// </summary>
	public InputLayout GetInputLayout(InputElement[] inputElements)
	{
		return new InputLayout(graphicsDevice.DX11Device, signature, inputElements);
	}
}
