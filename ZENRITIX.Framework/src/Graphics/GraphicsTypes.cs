/*
 * Small value types and enums of the scene's Direct3D layer, named by Mesh, Texture, the cameras,
 * the mouse state and the rendering systems.
 */
using System.Runtime.InteropServices;

namespace ZENRITIX.Framework.Graphics
{
    public enum PrimitiveType
    {
        LineList,
        TriangleList
    }

    public enum TextureUsage
    {
        Color,
        Depth
    }

    public enum CameraClearFlags
    {
        Color,
        Depth,
        None
    }

    public enum CameraCullMode
    {
        None,
        Clockwise,
        AntiClockwise
    }

    public enum MouseButtonState
    {
        Up,
        Down
    }

    /// <summary>
    /// One frame's request: the size to draw at and the time passed, in ticks.
    /// </summary>
    public struct RenderParams
    {
        public System.Windows.Size RenderSize;
        public long TotalTicks;
        public long ElapsedTicks;

        public RenderParams(System.Windows.Size renderSize, long totalTicks, long elapsedTicks)
        {
            RenderSize = renderSize;
            TotalTicks = totalTicks;
            ElapsedTicks = elapsedTicks;
        }
    }

    /// <summary>
    /// A viewport rectangle in pixels.
    /// </summary>
    public struct RawViewportf
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public RawViewportf(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float AspectRatio
        {
            get { return Height == 0 ? 0 : Width / Height; }
        }
    }

    /// <summary>
    /// The vertex layout of MeshRenderingSystem's input elements: position at 0, normal at 12,
    /// colour at 24, texture coordinate at 40.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct VertexPositionNormalColorTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector4 Color;
        public Vector2 TextureCoordinate;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MeshEffectData
    {
        public Matrix WorldViewProjection;
        public Matrix WorldInverseTranspose;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ShadowMapEffectData
    {
        public Matrix LightViewProjection;
    }
}
