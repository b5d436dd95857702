/*
 * Models an axis-aligned rectangle as a closed path geometry built from two stored corners,
 * `topLeft` and `bottomRight`. The other two corners are derived from those two on each read.
 * Every corner setter writes the fields and then calls `Build`, which rebuilds the path segments
 * from the current corners. The constructors do not call `Build`, so no segments exist until a
 * corner is first set. `GenerateXAML` writes the same two corners as a compact text form.
 */
using SharpDX;
using Milabex.Graphics.Direct2D;
using Milabex.Core;
using System.Linq.Expressions;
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
    public class NewRectangleGeometryShape : PathGeometryShape, IRectangleShape, IScalable
    {
        /// <summary>
        /// The only stored geometry. `TopRight` and `BottomLeft` are computed from these two fields
        /// and never stored.
        /// </summary>
        private Point topLeft, bottomRight;

        public NewRectangleGeometryShape(LayoutManager layoutManager) : base(layoutManager)
        {
            // Runs before the entity is created or assigned, so scale, stroke width and object
            // type are already set when the entity is attached.
            InitShape();
            CreateEntity();
        }

        public NewRectangleGeometryShape(LayoutManager layoutManager, IShapeEntity shapeEntity) : base(layoutManager)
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

        /// <summary>
        /// Adds no control points, so the call in `InitShape` registers no handles for this shape.
        /// </summary>
        protected override void CreateControlPoints()
        {
        }

        public override void Build()
        {
            // Clears the old segments first, so repeated builds never add more than three
            // segments.
            PathSegments.Clear();
            PathSegments.Add(new LinePathSegment(BottomLeft, topLeft));
            PathSegments.Add(new LinePathSegment(topLeft, TopRight));
            PathSegments.Add(new LinePathSegment(TopRight, BottomRight));
            // Only three sides are added as segments. The side from `BottomRight` back to
            // `BottomLeft` comes from marking the path closed before the base build runs.
            IsClosedPath = true;
            base.Build();
        }

        protected override string GenerateXAML()
        {
            // Invariant culture keeps a dot as the decimal separator on any locale. For example,
            // TopLeft (1.5, 2) and BottomRight (10, 20) give "r 1.5,2 10,20".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "r {0},{1} {2},{3}", TopLeft.X, TopLeft.Y, BottomRight.X, BottomRight.Y);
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

        public override bool AllowScale()
        {
            return base.AllowScale();
        }

    }
}
