/*
 * The scene's own 8-bit RGBA colour. The named colours take SharpDX's values.
 */
using System.Runtime.InteropServices;

namespace ZENRITIX.Framework.Graphics
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public static readonly Color Black = SharpDX.Color.Black;
        public static readonly Color Green = SharpDX.Color.Green;
        public static readonly Color CornflowerBlue = SharpDX.Color.CornflowerBlue;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// The channels as 0..1 floats, in R, G, B, A order.
        /// </summary>
        public Vector4 ToVector4()
        {
            return new Vector4(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
        }

        public SharpDX.Color ToSharpDXColor()
        {
            return new SharpDX.Color(R, G, B, A);
        }

        public static implicit operator Color(SharpDX.Color c) { return new Color(c.R, c.G, c.B, c.A); }
    }
}
