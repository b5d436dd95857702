/*
 * Draws and edits a rectangular modification area stored as StartX, StartY, EndX and EndY on a
 * Modification record, which also serves as the shape's entity. The corner properties and Y
 * present the stored Y values negated. Each corner and position setter clamps the size and then
 * recalculates WorldBounds, which raises BoundsChanged. Four corner handles are registered as
 * control points, the outline is drawn as a dashed rectangle on the notation layer, and hit
 * testing counts only points near the outline.
 */
using System;
using System.Windows;
using SharpDX;
using Point = System.Windows.Point;
using Colors = SharpDX.Color;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.Maths;

namespace ZENRITIX.CoreModules.Graphics.Shapes {
    public class ModificationShape : BaseShape, ISelectable, IGroupable, IRotatable
    {
        private const int DISTANCE_FUDGE = 5;
        private const double LABEL_UNIT_THRESHOLD = 0.1;

        public const double MINIMUM_AREA_SIZE = 10.0;
        public const double MAXIMUM_AREA_SIZE = 4000.0;
        private const double BOUNDS_CHECK_SIZE = 5.0;

        public Modification Modification { get; private set; }

        public ModificationShape(Modification modification, LayoutManager layoutManager) : base(layoutManager) {
            // Modification must be set before Entity, because the Entity setter triggers
            // CalculateBounds, which reads the corners from Modification.
            Modification = modification;
            Entity = modification;

            ObjectType = ObjectType.Modification;
            RenderLayer = RenderLayer.Modifications;

            ControlPoints.Add(new ControlPoint(this, () => TopLeft));
            ControlPoints.Add(new ControlPoint(this, () => TopRight));
            ControlPoints.Add(new ControlPoint(this, () => BottomLeft));
            ControlPoints.Add(new ControlPoint(this, () => BottomRight));
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly. Only Modification is replaced with its own
        /// clone, so the copy's area can change without moving the original, while other reference
        /// fields, such as the control-point list, are shared.
        /// </summary>
        public ModificationShape Clone() {
            var shape = (ModificationShape) MemberwiseClone();
            shape.Modification = shape.Modification.Clone();

            return shape;
        }

        #region Properties

        /// <summary>
        /// Clamps each side to the range 10–4000 by moving the end coordinate. For example, StartX
        /// 0 and EndX 5000 give Width 5000, so EndX becomes 4000. A negative size, from dragging
        /// one edge past the other, is raised to 10 the same way.
        /// </summary>
        private void ConstrainSize() {
            if (Width > MAXIMUM_AREA_SIZE) {
                Width = MAXIMUM_AREA_SIZE;
            }
            if (Height > MAXIMUM_AREA_SIZE) {
                Height = MAXIMUM_AREA_SIZE;
            }
            if (Width < MINIMUM_AREA_SIZE) {
                Width = MINIMUM_AREA_SIZE;
            }
            if (Height < MINIMUM_AREA_SIZE) {
                Height = MINIMUM_AREA_SIZE;
            }
        }

        /// <summary>
        /// The stored StartY is the negated Y, so reading negates it back and writing negates the
        /// input.
        /// </summary>
        public Point TopLeft {
            get { return new Point(Modification.StartX, -Modification.StartY); }
            set {
                Modification.StartX = value.X;
                Modification.StartY = -value.Y;

                ConstrainSize();
                CalculateBounds();
            }
        }

        public Point TopRight {
            get { return new Point(Modification.EndX, -Modification.StartY); }
            set {
                Modification.EndX = value.X;
                Modification.StartY = -value.Y;

                ConstrainSize();
                CalculateBounds();
            }
        }

        public Point BottomLeft {
            get { return new Point(Modification.StartX, -Modification.EndY); }
            set {
                Modification.StartX = value.X;
                Modification.EndY = -value.Y;

                ConstrainSize();
                CalculateBounds();
            }
        }

        public Point BottomRight {
            get { return new Point(Modification.EndX, -Modification.EndY); }
            set {
                Modification.EndX = value.X;
                Modification.EndY = -value.Y;

                ConstrainSize();
                CalculateBounds();
            }
        }

        public double X
        {
            get { return Modification.StartX; }
            set {
                if (Modification.StartX != value) {
                    Modification.StartX = value;
                    ConstrainSize();
                    CalculateBounds();
                }
            }
        }

        public double Y
        {
            get { return -Modification.StartY; }
            set
            {
                if (Modification.StartY != -value)
                {
                    Modification.StartY = -value;
                    ConstrainSize();
                    CalculateBounds();
                }
            }
        }

        /// <summary>
        /// Measured in stored coordinates; setting it keeps StartX and moves EndX, without
        /// clamping.
        /// </summary>
        public double Width
        {
            get { return Modification.EndX - Modification.StartX; }
            set
            {
                Modification.EndX = Modification.StartX + value;
                CalculateBounds();
            }
        }

        /// <summary>
        /// Computed from the stored, negated Y values, so it equals TopLeft.Y minus BottomLeft.Y;
        /// setting it keeps StartY and moves EndY.
        /// </summary>
        public double Height
        {
            get { return Modification.EndY - Modification.StartY; }
            set
            {
                Modification.EndY = Modification.StartY + value;
                CalculateBounds();
            }
        }

        #endregion Properties

        #region BaseShape Members

        /// <summary>
        /// A Rect built from two corners normalises itself, so WorldBounds is valid even if the
        /// corners are swapped. Bounds keeps that size at a local origin.
        /// </summary>
        public override void CalculateBounds()
        {
            WorldBounds = new Rect(TopLeft, BottomRight);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);

            RaiseBoundsChanged();
        }

        /// <summary>
        /// A point inside the area but far from every edge is not a hit. The margin scales with
        /// displayZoom: at 1, the rectangle is grown by 5 units for a quick reject, and the point
        /// must then lie within 5 units of one of the four edges.
        /// </summary>
        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            var checkSize = BOUNDS_CHECK_SIZE*displayZoom;
            var bounds = WorldBounds.Grow(checkSize);

            if (bounds.Contains(worldPosition)) {
                var distTopLeft = Geometry.LineToPointDistance(TopLeft, TopRight, worldPosition, true);
                var distBottomLeft = Geometry.LineToPointDistance(BottomLeft, BottomRight, worldPosition, true);
                var distLeft = Geometry.LineToPointDistance(TopLeft, BottomLeft, worldPosition, true);
                var distRight = Geometry.LineToPointDistance(TopRight, BottomRight, worldPosition, true);

                if (distTopLeft < checkSize || distBottomLeft < checkSize || distLeft < checkSize || distRight < checkSize) {
                    return true;
                }
            }

            return false;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted) {
            // Returning before PushTransform keeps the push and pop paired.
            if (LayoutManager.Settings.HideModificationOutlines) {
                return;
            }

            surface.PushTransform(globalTransform);

            float renderZoom = (float)(1.0 / displayZoom);
            // Equals 2 × displayZoom, the inverse of renderZoom.
            float lineWidth = (float)(2.0 / renderZoom);

            SharpDX.Direct2D1.Brush strokeBrush = surface.GetBrush(Colors.Red);
            var labelBrush = GetLabelBrush(surface, inverted);
            var textBrush = GetDefaultTextBrush(surface, inverted);

            // We use a disabled color if this modification is for a specific view
            if (Modification.ViewId != 0 && Modification.ViewId != LayoutManager.Renderer.ActiveView.Id) {
                strokeBrush = GetDisabledBrush(surface);
            }

            // Outlines are drawn only during the notation pass; in every other pass the transform
            // is just pushed and popped.
            if (renderLayer == RenderLayer.Notation) {
                var topLeft = TopLeft.ToVector2WithInvertedY();
                var topRight = TopRight.ToVector2WithInvertedY();

                var bottomLeft = BottomLeft.ToVector2WithInvertedY();
                var bottomRight = BottomRight.ToVector2WithInvertedY();

                surface.DrawLine(topLeft, topRight, strokeBrush, lineWidth, surface.DashStrokeStyle);
                surface.DrawLine(topRight, bottomRight, strokeBrush, lineWidth, surface.DashStrokeStyle);
                surface.DrawLine(topLeft, bottomLeft, strokeBrush, lineWidth, surface.DashStrokeStyle);
                surface.DrawLine(bottomLeft, bottomRight, strokeBrush, lineWidth, surface.DashStrokeStyle);
            }

            surface.PopTransform();
        }


        /// <summary>
        /// Y is stored negated, so a positive dY lowers StartY and EndY; dY 3 raises TopLeft.Y by
        /// 3. The base-class Position is not changed.
        /// </summary>
        public override void Move(double dX, double dY)
        {
            Modification.StartX += dX;
            Modification.StartY -= dY;

            Modification.EndX += dX;
            Modification.EndY -= dY;

            CalculateBounds();
        }


        public int Id
        {
            get { return Modification.Id; }
        }

        public void RefreshContentWindow() {
        }

        public void RemoveContentWindow() {
        }

        #endregion

        #region IHasProperties

        /// <summary>
        /// Builds a new properties object on every call, without the layout check of the base
        /// version.
        /// </summary>
        public override object GetProperties()
        {
            return new ModificationProperties(this, LayoutManager);
        }

        #endregion

        /// <summary>
        /// With SharpDX row vectors, the matrix moves center to the origin, rotates by -deltaAngle
        /// and moves back; it is applied to Position, and Rotation grows by deltaAngle. The stored
        /// corners are left as they are, so WorldBounds stays the axis-aligned rectangle from
        /// Modification.
        /// </summary>
        public void Rotate(double deltaAngle, Point center)
        {
            var negativeCenter = -center.ToVector2();
            var mat = Matrix3x2.Translation(negativeCenter) * Matrix3x2.Rotation((float) -deltaAngle) * Matrix3x2.Translation(-negativeCenter);

            Position = Matrix3x2.TransformPoint(mat, Position);
            Rotation += (float) deltaAngle;
            CalculateBounds();
        }

        public bool AllowRotate()
        {
            return true;
        }

        public void SetRotation(double rotation)
        {
        }

    }
}
