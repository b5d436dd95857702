/*
 * Serves as a text-layer placeholder shape that draws nothing itself and reports a fixed 1×1
 * bounding box at its position.
 */
using SharpDX;
using ZENRITIX.Data.Model;
using SharpDX.Direct2D1;
using Milabex.Graphics.Direct2D;
using Milabex.Core;

namespace ZENRITIX.CoreModules.Graphics.Shapes.Items
{
    public class LabelShape : BaseShape
    {
        public LabelShape(LayoutManager layoutManager):base(layoutManager) {
            this.InitShape();
        }

        /// <summary>
        /// Called from the constructor; the scale is set to 1 on both axes.
        /// </summary>
        public void InitShape() {
            this.Scale = new Vector2(1.0f);
            this.ObjectType = ObjectType.Text;
            this.RenderLayer = RenderLayer.Text;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert) {
            // A label has no content of its own to draw.
        }

        /// <summary>
        /// The bounds ignore any content: the world rectangle is always 1×1 at Position, and Bounds
        /// has the same size at the origin.
        /// </summary>
        public override void CalculateBounds() {
            WorldBounds = new System.Windows.Rect(Position.X, Position.Y, 1.0, 1.0);
            Bounds = new System.Windows.Rect(0.0, 0.0, WorldBounds.Width, WorldBounds.Height);
            
            this.RaiseBoundsChanged();
        }
    }
}
