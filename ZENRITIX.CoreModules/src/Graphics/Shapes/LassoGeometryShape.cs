/*
 * Draws a rectangle outline with a dashed stroke, using its base's rectangle geometry and a stroke
 * width that scales with zoom.
 */
using SharpDX;
using SharpDX.Direct2D1;
using Milabex.Graphics.Direct2D;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class LassoGeometryShape : RectangleGeometryShape
    {
        private StrokeStyle strokeStyle;

        public LassoGeometryShape(LayoutManager layoutManager) : base(layoutManager)
        {
            StrokeWidth = 2;
            // The dash style is created once from the renderer's Direct2D factory and reused on
            // every draw.
            strokeStyle = new StrokeStyle(LayoutManager.Renderer.Direct2DSurface.D2DFactory, new StrokeStyleProperties() { DashStyle = SharpDX.Direct2D1.DashStyle.Dash });
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 gloablTransform, ZENRITIX.Data.Model.RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(gloablTransform);
            float inverseZoom = (float)(1 / displayZoom);

            // Dividing by the inverse zoom multiplies by displayZoom, so stroke width 2 at zoom 3
            // draws 6 units wide.
            float strokeWidth = (float)(StrokeWidth / inverseZoom);
            Brush strokeBrush = GetStrokeBrush(surface, inverted);

            surface.DrawRectangle(Rectangle, strokeBrush, strokeWidth, strokeStyle);
            surface.PopTransform();
        }
    }
}
