/*
 * Draws a fixed marker for a single point: a circle with an X through it, centred on Position with
 * Y flipped, on the layer below other shapes. Its bounds are a 1×1 world rectangle anchored at
 * Position, so the marker has no real world size.
 */
using ZENRITIX.Data.Model;
using SharpDX.Mathematics.Interop;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class AScanLocationShape : BaseShape
    {
        /// <summary>
        /// Both sizes are multiplied by the display zoom at draw time.
        /// </summary>
        private const int STROKE_WIDTH = 2;
        private const int CIRCLE_RADIUS = 8;

        public AScanLocationShape(LayoutManager layoutManager) : base(layoutManager)
        {
            InitShape();
        }

        private void InitShape()
        {
            Scale = new SharpDX.Vector2(1);
            ObjectType = ObjectType.AScanLocation;
            RenderLayer = RenderLayer.AlwaysBelow;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, SharpDX.Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert)
        {
            surface.PushTransform(globalTransform);

            float inverseZoom = (float)(1 / displayZoom);

            SharpDX.Direct2D1.Brush strokeBrush = GetStrokeBrush(surface, invert);
            // Dividing by the inverse zoom multiplies by displayZoom, so at zoom 2 the radius is
            // 16 and the stroke is 4.
            float circleRadius = (CIRCLE_RADIUS / inverseZoom);
            var scaledPosition = Position.InvertY();

            var ellipse = new SharpDX.Direct2D1.Ellipse(scaledPosition, circleRadius, circleRadius);
            surface.DrawEllipse(ellipse, strokeBrush, STROKE_WIDTH / inverseZoom);

            // The two diagonals run corner to corner across the circle's bounding square, which
            // forms the X.
            surface.DrawLine(scaledPosition + new SharpDX.Vector2(-circleRadius, -circleRadius), scaledPosition + new SharpDX.Vector2(circleRadius, circleRadius), strokeBrush, STROKE_WIDTH / inverseZoom);
            surface.DrawLine(scaledPosition + new SharpDX.Vector2(circleRadius, -circleRadius), scaledPosition + new SharpDX.Vector2(-circleRadius, circleRadius), strokeBrush, STROKE_WIDTH / inverseZoom);
            surface.PopTransform();
        }

        public override void CalculateBounds()
        {
            // Only Position matters here, and width and height stay at 1 whatever the zoom.
            WorldBounds = new System.Windows.Rect(Position.X, Position.Y, 1, 1);
            Bounds = new System.Windows.Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }
    }
}
