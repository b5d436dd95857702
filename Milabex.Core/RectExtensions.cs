using System;
using System.Windows;
using SharpDX;
using Point = System.Windows.Point;
using RectangleF = SharpDX.RectangleF;

namespace Milabex.Core
{
    /// <summary>
    /// Conversions between the WPF layout geometry (Rect, Point; y down on screen, y up in the layout)
    /// and the SharpDX geometry the renderers use.
    /// </summary>
    public static class RectExtensions
    {
        public static Point GetCenter(this Rect rect)
        {
            return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        /// <summary>The rectangle mirrored at the x axis.</summary>
        public static Rect InvertY(this Rect rect)
        {
            return new Rect(rect.X, -rect.Y - rect.Height, rect.Width, rect.Height);
        }

        public static RectangleF ToRectangleF(this Rect rect)
        {
            return new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
        }

        /// <summary>The rectangle widened by <paramref name="amount"/> on each side.</summary>
        public static Rect Grow(this Rect rect, double amount)
        {
            return new Rect(rect.X - amount, rect.Y - amount, rect.Width + 2 * amount, rect.Height + 2 * amount);
        }

        /// <summary>The bounds of the rectangle's corners after the transform.</summary>
        public static Rect ApplyTransform(this Rect rect, Matrix3x2 matrix)
        {
            Vector2[] corners =
            {
                Matrix3x2.TransformPoint(matrix, new Vector2((float)rect.Left, (float)rect.Top)),
                Matrix3x2.TransformPoint(matrix, new Vector2((float)rect.Right, (float)rect.Top)),
                Matrix3x2.TransformPoint(matrix, new Vector2((float)rect.Left, (float)rect.Bottom)),
                Matrix3x2.TransformPoint(matrix, new Vector2((float)rect.Right, (float)rect.Bottom))
            };
            Rect result = new Rect(corners[0].ToPoint(), corners[1].ToPoint());
            result.Union(corners[2].ToPoint());
            result.Union(corners[3].ToPoint());
            return result;
        }

        /// <summary>The rectangle scaled by <paramref name="scale"/> about its centre.</summary>
        public static Rect ScaleCenter(this Rect rect, double scale)
        {
            Point center = rect.GetCenter();
            double width = rect.Width * scale, height = rect.Height * scale;
            return new Rect(center.X - width / 2, center.Y - height / 2, width, height);
        }

        public static Point InvertY(this Point point)
        {
            return new Point(point.X, -point.Y);
        }

        public static Vector2 ToVector2(this Point point)
        {
            return new Vector2((float)point.X, (float)point.Y);
        }

        /// <summary>The vector's direction in radians, anticlockwise from the X axis.</summary>
        public static double ToAngle(this Vector2 vector)
        {
            return Math.Atan2(vector.Y, vector.X);
        }

        public static Vector2 ToVector2WithInvertedY(this Point point)
        {
            return new Vector2((float)point.X, (float)-point.Y);
        }

        public static Vector2 ToSharpDXPointWithInvertedY(this Point point)
        {
            return point.ToVector2WithInvertedY();
        }

        /// <summary>The point rotated about <paramref name="center"/> by <paramref name="angle"/> radians.</summary>
        public static Point Rotate(this Point point, Point center, double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            double dx = point.X - center.X, dy = point.Y - center.Y;
            return new Point(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
        }

        /// <summary>
        /// The point scaled away from <paramref name="anchor"/> along the axes of a shape
        /// rotated by <paramref name="rotation"/> radians.
        /// </summary>
        public static Point Scale(this Point point, Point anchor, double rotation, double scaleX, double scaleY)
        {
            Point local = point.Rotate(anchor, -rotation);
            local = new Point(anchor.X + (local.X - anchor.X) * scaleX, anchor.Y + (local.Y - anchor.Y) * scaleY);
            return local.Rotate(anchor, rotation);
        }

        public static Point ToPoint(this Vector2 vector)
        {
            return new Point(vector.X, vector.Y);
        }

        public static Vector2 InvertY(this Vector2 vector)
        {
            return new Vector2(vector.X, -vector.Y);
        }
    }

    public static class PointExtensions
    {
        /// <summary>A square of side <paramref name="size"/> centred on the point.</summary>
        public static Rect GetCenteredRect(Point center, double size)
        {
            return new Rect(center.X - size / 2, center.Y - size / 2, size, size);
        }
    }
}
