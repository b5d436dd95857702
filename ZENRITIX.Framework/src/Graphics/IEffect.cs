/*
 * A compiled vertex and pixel shader pair with its constant buffer, as GraphicsDevice.BindEffect
 * binds it.
 */
using SharpDX.Direct3D11;

namespace ZENRITIX.Framework.Graphics
{
    public interface IEffect
    {
        VertexShader VertexShader { get; }
        PixelShader PixelShader { get; }
        Buffer EffectDataBuffer { get; }

        void Load(string shaderCode);
        void SetData<T>(ref T effectData) where T : struct;
        InputLayout GetInputLayout(InputElement[] inputElements);
    }
}
