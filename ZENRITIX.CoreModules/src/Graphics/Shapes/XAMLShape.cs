/*
 * Draws a set of Path items, each with its own geometry, colours and stroke thickness, positioned,
 * rotated and scaled through the base class's WorldMatrix. Assigning Paths recomputes bounds by
 * uniting each path's transformed geometry bounds and flipping Y into world bounds. Draw pushes
 * the global transform and then WorldMatrix, and fills and strokes every path. Optional override
 * colours replace each path's own colours, and a minimum on-screen stroke width is applied. Rotate
 * and ApplyScale update Position, Rotation and Scale, then recompute bounds.
 */
using ZENRITIX.CoreModules.Infrastructure;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    using SharpDX.Direct2D1;
    using Matrix3x2 = SharpDX.Matrix3x2;
    using Vector2 = SharpDX.Vector2;
    using Point = System.Windows.Point;

    public class XAMLShape : BaseShape, IHasParameters, ISelectable, IRotatable, IScalable
    {
        /// <summary>
        /// Enumerated afresh by CalculateBounds and by Draw. Draw does not check for null, so it
        /// must be set before the shape is drawn.
        /// </summary>
        private IEnumerable<Path> paths;

        public IEnumerable<Path> Paths
        {
            get
            {
                return this.paths;
            }

            set
            {
                this.paths = value;

                CalculateBounds();
            }
        }

        /// <summary>
        /// When set, these replace every path's own fill or stroke colour in Draw.
        /// </summary>
        public Color? FillOverrideColor { get; set; }
        public Color? StrokeOverrideColor { get; set; }
        /// <summary>
        /// Together with FixedZoom, decides in Draw whether the stroke is divided by the zoom/scale
        /// factor.
        /// </summary>
        public bool FixedStroke { get; set; }
        public bool FixedZoom { get; set; }

        public XAMLShape(LayoutManager layoutManager)
            : base(layoutManager)
        {
            // The entity is created before InitShape assigns the transform properties.
            CreateEntity();
            InitShape();
        }

        private void InitShape()
        {
            Scale = new Vector2(1.0F);

            StrokeWidth = 2;

            ObjectType = ObjectType.XAMLShape;

            Position = Vector2.Zero;
            Scale = Vector2.One;
            Rotation = 0.0F;
        }

        /// <summary>
        /// Shifts by minus half the bounds size: width 100 and height 40 move the shape by (−50,
        /// −20).
        /// </summary>
        public void CentreShape()
        {
            Move(-(WorldBounds.Width / 2.0F), -(WorldBounds.Height / 2.0F));
        }       

        public override void CalculateBounds()
        {
            Rect bounds = new Rect();
            // The first path seeds the rectangle, because uniting with the default empty Rect
            // (0,0,0,0) would stretch the bounds to the origin.
            bool hasInitialBounds = true;

            if (Paths != null)
            {
                foreach (Path path in Paths)
                {
                    // Bounds are taken after WorldMatrix, so position, rotation and scale are
                    // included.
                    RectangleF pathBounds = path.PathGeometry.GetBounds(WorldMatrix).ToRectangleF();

                    if (hasInitialBounds)
                    {
                        hasInitialBounds = false;

                        bounds = new Rect(pathBounds.Left, pathBounds.Top, pathBounds.Width, pathBounds.Height);
                    }
                    else
                    {
                        bounds.Union(new Rect(pathBounds.Left, pathBounds.Top, pathBounds.Width, pathBounds.Height));
                    }
                }
            }

            // Flips to Y-up world space: a top of 10 with height 30 becomes Y = −40. With no
            // paths, everything is 0.
            WorldBounds = new Rect(bounds.X, -bounds.Y - bounds.Height, bounds.Width, bounds.Height);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);
            // Pushed after the global transform, so path coordinates go through WorldMatrix first
            // and the global transform second.
            surface.PushTransform(WorldMatrix);

            float invertedZoom = (float)(1 / displayZoom);

            foreach (Path path in Paths)
            {
                SolidColorBrush fillBrush = FillOverrideColor.HasValue ? surface.GetBrush(FillOverrideColor.Value) : surface.GetBrush(path.FillColor);
                surface.FillGeometry(path.PathGeometry, fillBrush);
                
                SolidColorBrush strokeBrush = StrokeOverrideColor.HasValue ? surface.GetBrush(StrokeOverrideColor.Value) : surface.GetBrush(path.StrokeColor);
                float strokeWidth = path.StrokeThickness;

                // Factor turning geometry stroke units into on-screen units.
                float actualStrokeWidth = (invertedZoom * Scale.X);

                // Thin strokes are raised so that thickness × factor is exactly 1.1: thickness 0.5
                // at factor 1 gets 0.6 more, giving 1.1.
                if (path.StrokeThickness * actualStrokeWidth < 1.1)
                {
                    float sizeAdjustment = ((1.1F) - (path.StrokeThickness * actualStrokeWidth)) / actualStrokeWidth;
                    strokeWidth = path.StrokeThickness + sizeAdjustment;
                }

                // Cancels zoom and scale so the stroke keeps its geometry width on screen: width 2
                // at factor 0.5 becomes 4.
                if (FixedStroke && FixedZoom == false)
                {
                    strokeWidth = strokeWidth / (invertedZoom * Scale.X);
                }

                surface.DrawGeometry(path.PathGeometry, strokeBrush, strokeWidth);
            }

            surface.PopTransform();
            surface.PopTransform();
        }

        public override void Move(double dX, double dY)
        {
            base.Move(dX, dY);
        }

        public virtual void Rotate(double deltaAngle, Point center)
        {
            Vector2 translateCenter = -center.ToVector2();
            // Translates the centre to the origin, rotates, then translates back. Only Position
            // moves; the angle accumulates in Rotation.
            Matrix3x2 transform = Matrix3x2.Translation(translateCenter) * Matrix3x2.Rotation((float)-deltaAngle) * Matrix3x2.Translation(-translateCenter);

            Position = Matrix3x2.TransformPoint(transform, Position);
            Rotation += (float)deltaAngle;

            CalculateBounds();
        }

        public virtual void SetRotation(double angle)
        {

        }

        public virtual bool AllowRotate()
        {
            return true;
        }

        public virtual void ApplyScale(Point anchorPoint, double scaleX, double scaleY)
        {
            // Identity scale returns early without touching Position or bounds.
            if (scaleX == 1 && scaleY == 1)
            {
                return;
            }

            Vector2 scale = new Vector2((float)scaleX, (float)scaleY);
            // Scale multiplies per axis, so repeated calls compound: 2 and then 1.5 give 3.
            Scale *= scale;

            Point Origin = Position.ToPoint();

            // Position is rescaled about anchorPoint through the Scale point extension.
            Position = Origin.Scale(anchorPoint, 0.0, scaleX, scaleY).ToVector2();

            CalculateBounds();
        }

        public virtual bool AllowScale()
        {
            return true;
        }

        [System.ComponentModel.Browsable(false)]
        public override StrokeRenderingMode StrokeRenderingMode { get; set; }
    }
}
