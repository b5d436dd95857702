/*
 * Holds an ellipse as a centre and two radii, backed by a Shape entity whose XAML text records
 * them. Changing a radius, directly or through one of four handle points on the axes, calls Build.
 * Build recreates the Direct2D ellipse, rewrites the entity text and recalculates the rotated
 * bounds. Drawing applies the shape's world matrix and the global transform. Moving and rotating
 * act on Position and Rotation rather than on the centre. Clone persists a copied entity and
 * registers the new shape with the shape manager.
 */
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using SharpDX.Direct2D1;
using Milabex;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using System;
using System.Windows;
using Ellipse = SharpDX.Direct2D1.Ellipse;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class EllipseGeometryShape : BaseShape, ISelectable, ICloneable, IRotatable
    {
        /// <summary>
        /// Cached Direct2D geometry, rebuilt by Build and used as is by Draw.
        /// </summary>
        Ellipse ellipse;

        Point center;

        /// <summary>
        /// Unlike the radii, setting Center does not call Build, so the geometry and entity text
        /// keep the old centre until Build runs.
        /// </summary>
        public Point Center
        {
            get => center;
            set
            {
                center = value;
            }
        }
        double radiusX;
        public double RadiusX
        {
            get => radiusX;
            set
            {
                radiusX = value;
                Build();
            }
        }
        double radiusY;

        public double RadiusY
        {
            get => radiusY;
            set
            {
                radiusY = value;
                Build();
            }
        }

        /* Shape and Control Points
         * this code allows the user to manipulate the radius of the ellipse
         * XRadiusControl1, XRadiusControl2 changes the xradius
         * YRadiusControl1, YRadiusControl2 changes the yradius
        */
        public Point XRadiusControl1
        {
            get
            {
                return new Point(Center.X + RadiusX, Center.Y);
            }
            set
            {
                // Only the horizontal distance to the centre counts, so dragging past the centre
                // mirrors. With centre X 10, a drag to X 4 gives RadiusX 6. Both X handles share
                // this rule.
                RadiusX = Math.Abs(value.X - center.X);
            }
        }

        public Point XRadiusControl2
        {
            get
            {
                return new Point(Center.X - RadiusX, Center.Y);
            }
            set
            {
                RadiusX = Math.Abs(value.X - center.X);
            }
        }

        public Point YRadiusControl1
        {
            get
            {
                return new Point(Center.X, Center.Y + RadiusY);
            }
            set
            {
                // The same rule applies on the Y axis, and either Y handle sets the one RadiusY.
                RadiusY = Math.Abs(value.Y - center.Y);
            }
        }

       public Point YRadiusControl2
        {
            get
            {
                return new Point(Center.X, Center.Y - RadiusY);
            }
            set
            {
                RadiusY = Math.Abs(value.Y - center.Y);
            }
        }

        public EllipseGeometryShape(LayoutManager layoutManager)
            : base(layoutManager)
        {
            InitShape();
            // Each constructor provides an entity. This one makes a new entity, while the other
            // takes an existing one and leaves Build to the caller.
            CreateEntity();
        }
        public EllipseGeometryShape(LayoutManager layoutManager, Shape shapeEntity)
            : base(layoutManager)
        {
            InitShape();
            Entity = shapeEntity;
        }

        private void InitShape()
        {
            Scale = new Vector2(1);
            StrokeWidth = 2;
            ObjectType = ObjectType.Shape_Ellipse;
            CreateControlPoints();
        }

        private void CreateControlPoints()
        {
            ControlPoints.Add(new ControlPoint(this, () => XRadiusControl1));
            ControlPoints.Add(new ControlPoint(this, () => XRadiusControl2));
            ControlPoints.Add(new ControlPoint(this, () => YRadiusControl1));
            ControlPoints.Add(new ControlPoint(this, () => YRadiusControl2));
        }

        public override void Build()
        {
            // Y is inverted to match surface coordinates.
            ellipse = new Ellipse(Center.ToVector2WithInvertedY(), (float)RadiusX, (float)RadiusY);
            if (Entity is Data.EF.Shape entity)
            {
                // Invariant formatting keeps decimal points independent of culture: centre (1.5,
                // 2) with radii 3 and 4 gives "e 1.5,2 3,4".
                entity.XAML = FormattableString.Invariant($"e {Center.X},{Center.Y} {RadiusX},{RadiusY}");
            }
            CalculateBounds();
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            float inverseZoom = (float)(1 / displayZoom);

            // WorldMatrix is pushed first and then the global transform, and both are popped at
            // the end.
            surface.PushTransform(WorldMatrix);
            surface.PushTransform(globalTransform);
            // Fill happens only when a fill colour is set, and before the stroke so the outline
            // stays on top.
            if (FillColor != null)
            {
                var fillBrush = surface.GetBrush(FillColor.Value);
                surface.FillEllipse(ellipse, fillBrush);
            }


            if (StrokeWidth > 0)
            {
                var strokeWidth = GetRenderingStrokeWidth(inverseZoom);
                var strokeBrush = GetStrokeBrush(surface, inverted);

                surface.DrawEllipse(ellipse, strokeBrush, strokeWidth);
            }
            surface.PopTransform();
            surface.PopTransform();
        }

        public override void CalculateBounds()
        {
            Rect bounds = new Rect(Center.X - RadiusX, Center.Y - RadiusY, RadiusX * 2, RadiusY * 2);
            // The unrotated box is transformed by the negative rotation to get the world bounds.
            Matrix3x2 matrix = Matrix3x2.Rotation(-Rotation);
            WorldBounds = bounds.ApplyTransform(matrix);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }

        public override void Move(double dX, double dY)
        {
            // The drag delta is rotated by the shape's rotation before it is added to Position.
            var point = Matrix3x2.TransformPoint(Matrix3x2.Rotation(Rotation), new Vector2((float)dX, (float)dY));
            Position = new Vector2(Position.X + point.X, Position.Y + point.Y);
        }

        public object Clone()
        {
            return CloneGeometryShape();
        }

        /// <summary>
        /// Clone this geometry shape to a new one
        /// </summary>
        /// <returns>A Cloned shape</returns>
        private EllipseGeometryShape CloneGeometryShape()
        {
            // Clone my data
            Shape shapeEntity = (Shape)((Shape)Entity).Clone();
            // Save my data
            using (ShapeController controller = new ShapeController())
            {
                // The copied entity is saved before the new shape is built and registered, so the
                // clone exists in storage as well as on screen.
                controller.AddShape(shapeEntity);
            }
            // Create the shape
            EllipseGeometryShape e = new EllipseGeometryShape(LayoutManager, shapeEntity);
            e.Build();
            LayoutManager.Renderer.ShapeManager.AddShape(e, false);
            return e;
        }

        public virtual bool AllowRotate()
        {
            return true;
        }
        /// <summary>
        /// Rotates shape around a point by specified angle. x-axis is 0
        /// Counter clock-wise
        /// </summary>
        /// <param name="deltaAngle">Angle to rotate</param>
        /// <param name="center">Point to rotate around</param>
        public void Rotate(double deltaAngle, Point center)
        {
            Vector2 negativeCenter = -center.ToVector2();
            // Moves Position about the given point by translating that point to the origin,
            // rotating by the negated angle and translating back. Rotation then accumulates the
            // angle.
            Vector2 point = Matrix3x2.TransformPoint(Matrix3x2.Translation(negativeCenter) * Matrix3x2.Rotation((float)-deltaAngle) * Matrix3x2.Translation(-negativeCenter), Position);
            Position = point;
            Rotation += (float)deltaAngle;
        }

        public void SetRotation(double angle)
        {
        }
    }
}
