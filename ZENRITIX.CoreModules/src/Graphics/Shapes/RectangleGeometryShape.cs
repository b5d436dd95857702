/*
 * Models an axis-aligned rectangle, with optional rotation, from two stored corners. Every corner
 * setter calls `Build`, which recomputes the drawing rectangle with Y negated, writes a compact "r
 * x1,y1 x2,y2" form into the shape entity, and recalculates the world bounds through
 * `WorldMatrix`. Four control points read the corners through lambdas, so they always follow the
 * current values. Rotation is stored as a position and angle rather than applied to the corners;
 * drawing and bounds pick it up through `WorldMatrix`. `Clone` saves a copy of the entity and
 * registers a new shape with the same corners.
 */
using SharpDX;
using Milabex.Graphics.Direct2D;
using Milabex.Core;
using System;
using System.Linq.Expressions;
using System.Globalization;
using System.Windows;
using System.Xml.Serialization;
using ZENRITIX.Core.Models;

using RectExt = Milabex.Core.RectExtensions;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.Model;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Services.Attributes;
using ZENRITIX.CoreModules.Services.Properties;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class RectangleGeometryShape : BaseShape, IRectangleShape, ISelectable, ICloneable, IRotatable
    {
		private Point topLeft, bottomRight;
		/// <summary>
		/// Drawing-space rectangle built from the corners, with the top edge's Y negated. `Draw`
		/// uses it for both fill and stroke.
		/// </summary>
		protected RectangleF Rectangle { get; private set; }

		public RectangleGeometryShape(LayoutManager layoutManager) : base(layoutManager)
		{
			InitShape();
            // `InitShape` runs before the entity exists, and no `Build` runs here, so no XAML is
            // written until a corner is set.
            CreateEntity();
		}

		public RectangleGeometryShape(LayoutManager layoutManager, ZENRITIX.Data.EF.Shape shapeEntity) : base(layoutManager)
		{
			InitShape();
			Entity = shapeEntity;
		}

		private void InitShape()
		{
			Scale = new Vector2(1);
			StrokeWidth = 2;
            ObjectType = ObjectType.Rectangle;
			CreateControlPoints();
		}

		public Point TopLeft
		{
			get
			{
				return topLeft;
			}
			set
			{
				topLeft = value;
				Build();
			}
		}

		public Point TopRight
		{
			get
			{
				return new Point(BottomRight.X, TopLeft.Y);
			}
			set
			{
				topLeft = new Point(TopLeft.X, value.Y);
				bottomRight = new Point(value.X, BottomRight.Y);
				Build();
			}
		}

		public Point BottomLeft
		{
			get
			{
				return new Point(TopLeft.X, BottomRight.Y);
			}
			set
			{
				topLeft = new Point(value.X, TopLeft.Y);
				bottomRight = new Point(BottomRight.X, value.Y);
				Build();
			}
		}

		public Point BottomRight
		{
			get
			{
				return bottomRight;
			}
			set
			{
				bottomRight = value;
				Build();
			}
		}

        public override void Build()
        {
            // TopLeft (2,10) and BottomRight (8,4) give a rectangle at (2,−10), size 6 by 6. Width
            // and height are absolute differences.
            Rectangle = new RectangleF((float)TopLeft.X, (float)-TopLeft.Y, (float)Math.Abs(BottomRight.X - TopLeft.X), (float)Math.Abs(BottomRight.Y - TopLeft.Y));

            // XAML is written only when the entity is a database `Shape`. Other entities keep
            // their geometry in memory only.
            var shape = Entity as ZENRITIX.Data.EF.Shape;
            if (shape != null)
            {
                shape.XAML = string.Format(CultureInfo.InvariantCulture, "r {0},{1} {2},{3}", TopLeft.X, TopLeft.Y, BottomRight.X, BottomRight.Y);
            }

            CalculateBounds();
			
		}

		private void CreateControlPoints()
		{
			// Each point reads its corner when evaluated, so no control point needs updating after
			// the corners change.
			ControlPoints.Add(new ControlPoint(this, () => TopLeft));
			ControlPoints.Add(new ControlPoint(this, () => TopRight));
			ControlPoints.Add(new ControlPoint(this, () => BottomLeft));
			ControlPoints.Add(new ControlPoint(this, () => BottomRight));
		}

		public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
		{
            var renderingInvStrokeWidth = (float)(1 / displayZoom);

            // `WorldMatrix` is pushed before `globalTransform`. The two pops at the end undo both
            // pushes, whether or not fill or stroke ran.
            surface.PushTransform(WorldMatrix);
            surface.PushTransform(globalTransform);

			// Fill is skipped when no fill colour is set. The outline is drawn only for a positive
			// stroke width.
			if(FillColor != null)
			{
                var brush = surface.GetBrush(FillColor.Value);
                surface.FillRectangle(Rectangle, brush);
			}

			if(StrokeWidth > 0)
			{
				var strokeWidth = GetRenderingStrokeWidth(renderingInvStrokeWidth);
				var brush = GetStrokeBrush(surface, inverted);
				surface.DrawRectangle(Rectangle, brush, strokeWidth);
			}
            surface.PopTransform();
            surface.PopTransform();
        }

		public override void CalculateBounds()
		{
            // The corners are flipped into drawing Y, transformed by `WorldMatrix` and then
            // flipped back, so the bounds enclose the rotated rectangle. `Rect` normalises the
            // corner order.
            var worldBounds = new Rect(TopLeft.InvertY(), BottomRight.InvertY());
            this.WorldBounds = worldBounds.ApplyTransform(this.WorldMatrix).InvertY();

            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }

        public override void Move(double dX, double dY)
        {
            // The drag delta is rotated by the shape's `Rotation` before being added to both
            // corners. Each corner setter already rebuilds, so a move runs `Build` three times.
            var delta = Matrix3x2.TransformPoint(Matrix3x2.Rotation(Rotation), new Vector2((float)dX, (float)dY));
            TopLeft = new Point(TopLeft.X + delta.X, TopLeft.Y + delta.Y);
            BottomRight = new Point(BottomRight.X + delta.X, BottomRight.Y + delta.Y);
            Build();
        }

        public virtual bool AllowRotate()
        {
            return true;
        }

        public void Rotate(double deltaAngle, Point center)
        {
            var negativeCenter = -center.ToVector2();
            // Moves `center` to the origin, rotates by the negated angle, and moves it back. Only
            // `Position` and `Rotation` change; the corners stay as they are.
            var matrix = Matrix3x2.Translation(negativeCenter) * Matrix3x2.Rotation((float)-deltaAngle) * Matrix3x2.Translation(-negativeCenter);
            this.Position = Matrix3x2.TransformPoint(matrix, this.Position);
            this.Rotation += (float)deltaAngle;
        }

        public void SetRotation(double angle)
        {
        }

        public object Clone()
        {
            // The entity copy is saved through `ShapeController` before the new shape is built on
            // it.
            var newShape = (ZENRITIX.Data.EF.Shape)(Entity as ICloneable).Clone();
            using (var controller = new ShapeController())
            {
                controller.AddShape(newShape);
            }
            var rectangle = new RectangleGeometryShape(LayoutManager, newShape);
            // The `TopLeft` setter runs `Build` with the default bottom-right corner.
            // `bottomRight` is then set directly, and the explicit `Build` below writes the final
            // XAML and bounds.
            rectangle.TopLeft = this.TopLeft;
            rectangle.bottomRight = this.BottomRight;
            rectangle.ZIndex = newShape.ZIndex;
            rectangle.Build();
            LayoutManager.Renderer.ShapeManager.AddShape(rectangle, false);
            return rectangle;
        }
    }
}
