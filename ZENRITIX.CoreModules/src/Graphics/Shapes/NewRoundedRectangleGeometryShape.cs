/*
 * Builds a closed rounded rectangle as a PathGeometryShape out of four arcs and three lines. The
 * closing edge comes from IsClosedPath. The corners are stored as topLeft and bottomRight. Each
 * corner, radius or derived-corner setter calls Build, which regenerates PathSegments and hands
 * them to the base class for geometry, control points, bounds and XAML. A single free control
 * point drags the radius relative to the bottom-left corner.
 */
using ZENRITIX.Data.Model;
using Milabex.Core;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class NewRoundedRectangleGeometryShape : PathGeometryShape, IRectangleShape, IScalable
    {
        /// <summary>
        /// Corner radii. The RadiusX and RadiusY setters clamp them to between 0 and half the width
        /// or height.
        /// </summary>
        private double radiusX;
        private double radiusY;

        private Point topLeft;
        private Point bottomRight;

        public NewRoundedRectangleGeometryShape(LayoutManager layoutManager) : base(layoutManager)
        {
            InitShape();
            // InitShape runs before the entity exists, so only the control point list is set up at
            // that point. The rectangle is not built yet.
            CreateEntity();
        }

        public NewRoundedRectangleGeometryShape(LayoutManager layoutManager, IShapeEntity shapeEntity) : base(layoutManager)
        {
            InitShape();
            Entity = shapeEntity;
        }

        private void InitShape()
        {
            Scale = new SharpDX.Vector2(1f);
            StrokeWidth = 2;
            ObjectType = ObjectType.Polyline;
            CreateControlPoints();
        }

        protected override void CreateControlPoints()
        {
            ControlPoints.Clear();
            // This override replaces the base class's per-segment control points with the single
            // radius handle. The base Build calls it again after every rebuild.
            ControlPoints.Add(new ControlPoint(this, () => CornerRadius1, ControlPointBehavior.Free, false));
        }

        public override void Build()
        {
            PathSegments.Clear();
            // The coordinates assume Y grows upward, so the top edge has the larger Y. For
            // example, with TopLeft (0,20), BottomRight (40,0) and radius 5, the path goes (0,5) →
            // arc (5,0) → (35,0) → arc (40,5) → (40,15) → arc (35,20) → (5,20) → arc (0,15).
            // Closing the path adds the left edge back to (0,5).
            Point cornerRadius3 = new Point(TopLeft.X + radiusX, TopLeft.Y);
            Point cornerRadius4 = new Point(TopRight.X - radiusX, TopRight.Y);
            Point cornerRadius2 = new Point(TopRight.X, TopRight.Y - radiusY);
            Point cornerRadius1 = new Point(BottomRight.X, BottomRight.Y + radiusY);
            Point cornerstart1 = new Point(BottomLeft.X + radiusX, BottomLeft.Y);
            Point cornerstart2 = new Point(BottomRight.X - radiusX, BottomRight.Y);
            Point cornerstart3 = new Point(TopLeft.X, TopLeft.Y - radiusY);
            Point cornerstart4 = new Point(BottomLeft.X, BottomLeft.Y + radiusY);
            // The arc size includes Scale, but the corner points do not.
            Size arcSize = new Size(radiusX * Scale.X, radiusY * Scale.Y);
            PathSegments.Add(new ArcPathSegment(cornerstart4, cornerstart1, arcSize));
            PathSegments.Add(new LinePathSegment(cornerstart1, cornerstart2));
            PathSegments.Add(new ArcPathSegment(cornerstart2, cornerRadius1, arcSize));
            PathSegments.Add(new LinePathSegment(cornerRadius1, cornerRadius2));
            PathSegments.Add(new ArcPathSegment(cornerRadius2, cornerRadius4, arcSize));
            PathSegments.Add(new LinePathSegment(cornerRadius4, cornerRadius3));
            PathSegments.Add(new ArcPathSegment(cornerRadius3, cornerstart3, arcSize));
            // Setting this flag also writes to the entity. When its value changes, the setter
            // rebuilds and forces a redraw before the base Build runs.
            IsClosedPath = true;
            base.Build();
        }

        protected override string GenerateXAML()
        {
            // This writes a compact "u" token with the two corners and the radii instead of the
            // segment-by-segment path that the base class would produce.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "u {0},{1} {2},{3} {4},{5}", TopLeft.X, TopLeft.Y, BottomRight.X, BottomRight.Y, radiusX, radiusY);
        }

        #region Properties
        public double RadiusX
        {
            get
            {
                return radiusX;
            }
            set
            {
                radiusX = value;
                ConstrainRadius();
                Build();
            }
        }

        public double RadiusY
        {
            get
            {
                return radiusY;
            }
            set
            {
                radiusY = value;
                ConstrainRadius();
                Build();
            }
        }

        public Point CornerRadius1
        {
            get
            {
                // This is the point inside the bottom-left corner, offset by the two radii. The
                // setter reverses it: dragging the handle to (8,3) with BottomLeft at (0,0) sets
                // radii of 8 and 3 before clamping.
                return new Point(BottomLeft.X + RadiusX, BottomLeft.Y + RadiusY);
            }
            set
            {
                RadiusX = Math.Abs(BottomLeft.X - value.X);
                RadiusY = Math.Abs(BottomLeft.Y - value.Y);
            }
        }

        public Point CornerRadius2
        {
            get
            {
                return new Point(BottomRight.X - RadiusX, BottomRight.Y + RadiusY);
            }
            set
            {
                RadiusX = Math.Abs(BottomRight.X - value.X);
                RadiusY = Math.Abs(BottomRight.Y - value.Y);
            }
        }

        public Point CornerRadius3
        {
            get
            {
                return new Point(TopLeft.X + RadiusX, TopLeft.Y - RadiusY);
            }
            set
            {
                RadiusX = Math.Abs(TopLeft.X - value.X);
                RadiusY = Math.Abs(TopLeft.Y - value.Y);
            }
        }

        public Point CornerRadius4
        {
            get
            {
                return new Point(TopRight.X - RadiusX, TopRight.Y - RadiusY);
            }
            set
            {
                RadiusX = Math.Abs(TopRight.X - value.X);
                RadiusY = Math.Abs(TopRight.Y - value.Y);
            }
        }

        private void ConstrainRadius()
        {
            if (RadiusX < 0) RadiusX = 0;
            if (RadiusY < 0) RadiusY = 0;
            // For example, with a width of 40, a requested RadiusX of 30 becomes 20, so opposite
            // arcs meet but never overlap.
            if (RadiusX > Width / 2) RadiusX = Width / 2;
            if (RadiusY > Height / 2) RadiusY = Height / 2;
        }

        public double Width
        {
            // The absolute value keeps Width non-negative even if the corners are given in reverse
            // order.
            get { return Math.Abs(bottomRight.X - topLeft.X); }
        }

        public double Height
        {
            get { return Math.Abs(bottomRight.Y - TopLeft.Y); }
        }

        public Point TopLeft
        {
            get { return topLeft; }
            set
            {
                topLeft = value;
                Build();
            }
        }

        public Point TopRight
        {
            get { return new Point(BottomRight.X, TopLeft.Y); }
            set
            {
                // TopRight is not stored. Its X goes into bottomRight and its Y goes into topLeft,
                // and then the shape is rebuilt.
                topLeft = new Point(TopLeft.X, value.Y);
                bottomRight = new Point(value.X, BottomRight.Y);
                Build();
            }
        }

        public Point BottomLeft
        {
            get { return new Point(TopLeft.X, BottomRight.Y); }
            set
            {
                // BottomLeft is derived in the same way: its X goes into topLeft and its Y goes
                // into bottomRight.
                topLeft = new Point(value.X, TopLeft.Y);
                bottomRight = new Point(BottomRight.X, value.Y);
                Build();
            }
        }

        public Point BottomRight
        {
            get { return bottomRight; }
            set
            {
                bottomRight = value;
                Build();
            }
        }

        #endregion
        public override bool AllowScale()
        {
            return base.AllowScale();
        }
        public override void ApplyScale(Point anchorPoint, double scaleX, double scaleY)
        {
        }
    }
}
