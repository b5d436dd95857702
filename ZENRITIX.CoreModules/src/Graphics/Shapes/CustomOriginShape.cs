/*
 * Marks a user-set origin with two green lines that cross at the given point and run a million
 * units each way, so they reach across any view. Its bounds are a 2×2 square around the point.
 */
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Services;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class CustomOriginShape : BaseShape
    {
        Point position;

        public CustomOriginShape(Point position, LayoutManager layoutManager)
            : base(layoutManager)
        {
            this.position = position;
            StrokeColor = Color.Green;
            CalculateBounds();
        }

        public override void CalculateBounds()
        {
            WorldBounds = new Rect(new Point(position.X - 1, position.Y - 1), new Point(position.X + 1, position.Y + 1));
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert)
        {
            // Antialiasing is off for the crosshair and turned back on before returning, so later
            // shapes draw smoothed.
            surface.Antialiased = false;
            SharpDX.Direct2D1.Brush brush = GetStrokeBrush(surface, false);

            // The horizontal line uses the negated Y to match the surface's flipped axis.
            double y = -position.Y;
            // The line width scales with displayZoom and is 1 at zoom 1.
            float strokeWidth = (float)(1 * displayZoom);

            surface.DrawLine(new Vector2((float)position.X, -1000000), new Vector2((float)position.X, 1000000), brush, strokeWidth);
            surface.DrawLine(new Vector2(-1000000, (float)y), new Vector2(1000000, (float)y), brush, strokeWidth);

            surface.Antialiased = true;
        }
    }
}
