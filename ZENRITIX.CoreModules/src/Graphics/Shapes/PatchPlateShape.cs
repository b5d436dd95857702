/*
 * Models a patch plate outline as a rectangle with rounded corners. It is stored as two corner
 * points plus separate X and Y radii for the top and bottom corners. Every corner or radius setter
 * rebuilds a closed path of arcs and straight lines and hands it to the base path geometry. Three
 * handles edit it: one at the top-right corner radius, one at the middle of the right edge for
 * width, and one at the middle of the bottom edge for height. The plate type decides whether the
 * bottom corners follow the top radii or stay square.
 */
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class PatchPlateShape : PathGeometryShape, IRotatable
    {
        /// <summary>
        /// Set at construction. The radius and size handles treat Bump and Tombstone differently
        /// and leave the radii alone for other values.
        /// </summary>
        private PatchPlateType patchPlateType;

        private double radiusTopX;
        private double radiusTopY;
        private double radiusBottomX;
        private double radiusBottomY;

        /// <summary>
        /// Only two corners are stored, and TopRight and BottomLeft are derived from them. The top
        /// has the larger Y, since the height handle only accepts points below TopLeft.Y.
        /// </summary>
        private Point topLeft;
        private Point bottomRight;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="layoutManager"></param>
        /// <param name="patchPlateType">Either "Notch" type or "Bump" type</param>
        public PatchPlateShape(LayoutManager layoutManager, PatchPlateType patchPlateType) : base(layoutManager)
        {
            // InitShape runs before the type is set and assigns ObjectType, which the next lines
            // replace with PatchPlate.
            InitShape();
            this.patchPlateType = patchPlateType;
            ObjectType = ObjectType.PatchPlate;
            RenderLayer = RenderLayer.AlwaysTop;
        }

        private void InitShape()
        {
            Scale = new Vector2(1);
            StrokeWidth = 2;
            ObjectType = ObjectType.Shape_Ellipse;
            CreateControlPoints();
        }

        protected override void CreateControlPoints()
        {
            // Clears first so the list holds just these three handles.
            ControlPoints.Clear();
            // This handle snaps to an axis while it is dragged.
            ControlPoints.Add(new ControlPoint(this, () => CornerRadius4, ControlPointBehavior.SnapToAxis, true));
            ControlPoints.Add(new ControlPoint(this, () => WidthParam));
            ControlPoints.Add(new ControlPoint(this, () => HeightParam));
        }

        public override void Build()
        {
            PathSegments.Clear();

            // p1 and p2 sit on the top edge, inset by the top X radius. p3 and p7 sit on the
            // sides, below the top by the top Y radius. p4 and p8 sit above the bottom by the
            // bottom Y radius. p5 and p6 sit on the bottom edge, inset by the bottom X radius.
            Point p1 = new Point(TopLeft.X + RadiusTopX, TopLeft.Y);
            Point p2 = new Point(TopRight.X - RadiusTopX, TopRight.Y);
            Point p3 = new Point(TopRight.X, TopRight.Y - RadiusTopY);
            Point p4 = new Point(BottomRight.X, BottomRight.Y + RadiusBottomY);
            Point p5 = new Point(BottomLeft.X + RadiusBottomX, BottomLeft.Y);
            Point p6 = new Point(BottomRight.X - RadiusBottomX, BottomRight.Y);
            Point p7 = new Point(TopLeft.X, TopLeft.Y - RadiusTopY);
            Point p8 = new Point(BottomLeft.X, BottomLeft.Y + RadiusBottomY);

            // The arc sizes are the radii multiplied by Scale.
            var top = new Size(RadiusTopX * Scale.X, RadiusTopY * Scale.Y);
            var bottom = new Size(RadiusBottomX * Scale.X, RadiusBottomY * Scale.Y);

            // The segments run bottom-left arc, bottom line, bottom-right arc, right side,
            // top-right arc, top line, top-left arc. The closed path supplies the left side from
            // p7 back to p8. A zero radius puts both arc ends on the corner, giving a square
            // corner.
            PathSegments.Add(new ArcPathSegment(p8, p5, bottom));
            PathSegments.Add(new LinePathSegment(p5, p6));
            PathSegments.Add(new ArcPathSegment(p6, p4, bottom));
            PathSegments.Add(new LinePathSegment(p4, p3));
            PathSegments.Add(new ArcPathSegment(p3, p2, top));
            PathSegments.Add(new LinePathSegment(p2, p1));
            PathSegments.Add(new ArcPathSegment(p1, p7, top));

            IsClosedPath = true;
            base.Build();
        }

        public double RadiusTopX
        {
            get { return radiusTopX; }
            set
            {
                // Each radius setter clamps and then rebuilds. ConstrainRadius assigns through
                // these setters, so a clamp runs the setter once more. That second call finds the
                // value in range and stops after one more build.
                radiusTopX = value;
                ConstrainRadius();
                Build();
            }

        }
        public double RadiusTopY
        {
            get { return radiusTopY; }
            set
            {
                radiusTopY = value;
                ConstrainRadius();
                Build();
            }
        }
        public double RadiusBottomX
        {
            get { return radiusBottomX; }
            set
            {
                radiusBottomX = value;
                ConstrainRadius();
                Build();
            }
        }
        public double RadiusBottomY
        {
            get { return radiusBottomY; }
            set
            {
                radiusBottomY = value;
                ConstrainRadius();
                Build();
            }
        }

        /// <summary>
        /// Control point that snaps to top and right axis
        /// </summary>
        public Point CornerRadius4
        {
            get
            {
                // The handle sits at the inner corner of the top-right arc: TopRight (100,50) with
                // radii 20 and 10 puts it at (80,40).
                return new Point(TopRight.X - RadiusTopX, TopRight.Y - RadiusTopY);
            }
            set
            {
                switch (patchPlateType)
                {
                    case PatchPlateType.Bump:
                        // Bump copies the distance to all four radii. Each assignment rebuilds, so
                        // one drag builds four times. Dragging to (80,40) from TopRight (100,50)
                        // gives radii of 20 and 10.
                        RadiusTopX = System.Math.Abs(TopRight.X - value.X);
                        RadiusTopY = System.Math.Abs(TopRight.Y - value.Y);
                        RadiusBottomX = System.Math.Abs(TopRight.X - value.X);
                        RadiusBottomY = System.Math.Abs(TopRight.Y - value.Y);
                        break;
                    case PatchPlateType.Tombstone:
                        // Tombstone rounds only the top corners and squares the bottom ones.
                        RadiusTopX = System.Math.Abs(TopRight.X - value.X);
                        RadiusTopY = System.Math.Abs(TopRight.Y - value.Y);
                        RadiusBottomX = 0;
                        RadiusBottomY = 0;
                        break;
                }
            }
        }

        private void ConstrainRadius()
        {
            // Radii stay between 0 and half the side, so on a plate 60 wide a top X radius of 50
            // becomes 30.
            if (RadiusTopX < 0) RadiusTopX = 0;
            if (RadiusTopY < 0) RadiusTopY = 0;
            if (RadiusTopX > (Width / 2)) RadiusTopX = Width / 2;
            if (RadiusTopY > (Height / 2)) RadiusTopY = Height / 2;
            if (RadiusBottomX < 0) RadiusBottomX = 0;
            if (RadiusBottomY < 0) RadiusBottomY = 0;
            if (RadiusBottomX > (Width / 2)) RadiusBottomX = Width / 2;
            if (RadiusBottomY > (Height / 2)) RadiusBottomY = Height / 2;
        }

        /// <summary>
        /// The absolute value keeps sizes positive whichever way the corners are ordered.
        /// </summary>
        public double Width => System.Math.Abs(bottomRight.X - topLeft.X);

        public double Height => System.Math.Abs(bottomRight.Y - TopLeft.Y);
        public Point WidthParam
        {
            get
            {
                // The width handle sits at the middle of the right edge.
                return new Point(TopRight.X, TopRight.Y - Height / 2);
            }
            set
            {
                // Drags to or past the left edge are ignored, so the plate keeps a positive width.
                if (value.X > TopLeft.X)
                {
                    TopRight = new Point(value.X, TopRight.Y);
                    BottomRight = new Point(value.X, BottomRight.Y);
                    // When the narrower plate can't fit two top arcs, the X radii shrink to half
                    // the width, with Tombstone keeping the bottom at 0.
                    if (Width < (RadiusTopX * 2))
                    {
                        switch (patchPlateType)
                        {
                            case PatchPlateType.Bump:
                                RadiusTopX = Width / 2;
                                RadiusBottomX = Width / 2;
                                break;
                            case PatchPlateType.Tombstone:
                                RadiusTopX = Width / 2;
                                RadiusBottomX = 0;
                                break;
                        }
                    }
                }
            }
        }
        public Point HeightParam
        {
            get
            {
                // The height handle sits at the middle of the bottom edge.
                return new Point(BottomLeft.X + Width / 2, bottomRight.Y);
            }
            set
            {
                // Only points below the top edge are accepted.
                if (value.Y < TopLeft.Y)
                {
                    BottomLeft = new Point(BottomLeft.X, value.Y);
                    bottomRight = new Point(bottomRight.X, value.Y);
                    // When the top and bottom radii no longer fit in the height, they are reduced
                    // according to the plate type.
                    if (Height < (RadiusTopY + RadiusBottomY))
                    {
                        switch (patchPlateType)
                        {
                            case PatchPlateType.Bump:
                                RadiusTopY = Height / 2;
                                RadiusBottomY = Height / 2;
                                break;
                            case PatchPlateType.Tombstone:
                                RadiusBottomY = 0;
                                RadiusTopY = Height;
                                break;
                        }
                    }
                }
            }
        }

        public Point TopLeft
        {
            get => topLeft;
            set
            {
                topLeft = value;
                Build();
            }
        }
        public Point TopRight
        {
            // Derived from the stored corners. The setter writes the top Y into topLeft and the
            // right X into bottomRight.
            get => new Point(BottomRight.X, TopLeft.Y);
            set
            {
                topLeft = new Point(TopLeft.X, value.Y);
                bottomRight = new Point(value.X, BottomRight.Y);
                Build();
            }
        }
        public Point BottomLeft
        {
            get => new Point(TopLeft.X, BottomRight.Y);
            set
            {
                topLeft = new Point(value.X, TopLeft.Y);
                bottomRight = new Point(BottomRight.X, value.Y);
                Build();
            }
        }
        public Point BottomRight
        {
            get => bottomRight;
            set
            {
                bottomRight = value;
                Build();
            }
        }

        /// <summary>
        /// Returning false keeps scaling off, so the arcs keep the sizes given by their radii.
        /// </summary>
        public override bool AllowScale()
        {
            return false;
        }
    }
}
