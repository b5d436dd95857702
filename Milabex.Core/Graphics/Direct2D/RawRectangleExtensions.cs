using SharpDX;
using SharpDX.Mathematics.Interop;

namespace Milabex.Graphics.Direct2D
{
    /// <summary>
    /// Direct2D 4.x returns interop rectangles (left, top, right, bottom) from geometry bounds.
    /// </summary>
    public static class RawRectangleExtensions
    {
        public static RectangleF ToRectangleF(this RawRectangleF rectangle)
        {
            return new RectangleF(rectangle.Left, rectangle.Top, rectangle.Right - rectangle.Left, rectangle.Bottom - rectangle.Top);
        }
    }
}
