/*
 * Represents one straight edge of a path. It starts at the end of the previous segment, so only
 * End is emitted when building geometry or XAML, while Start is still needed for control points
 * and transforms. Move, Rotate and Scale change both endpoints in place, and the owning shape
 * rebuilds afterwards.
 */
using ZENRITIX.Data.Model;
using SharpDX;
using SharpDX.Direct2D1;
using Milabex.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class LinePathSegment : IPathSegment, ICloneable
    {
        Point start;
        Point end;

        public LinePathSegment(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public Point Start
        {
            get { return start; }
            set { start = value; }
        }

        public Point End
        {
            get { return end; }
            set { end = value; }
        }

        public void CreateParameters()
        {
        }

        public void CreateGeometry(GeometrySink geometrySink)
        {
            // The sink's current point is already the previous segment's end, so only End is added
            // here. Y is inverted to go from world space, where Y points up, to Direct2D, where Y
            // points down.
            geometrySink.AddLine(End.ToVector2WithInvertedY());
        }

        public ControlPoint[] GetEndControlPoints()
        {
            // The owning path binds these two endpoints to the neighbouring segments' endpoints,
            // so shared corners move together.
            return new ControlPoint[] {
                    new ControlPoint(this, () => Start, ControlPointBehavior.Snap),
                    new ControlPoint(this, () => End, ControlPointBehavior.Snap)
                };
        }

        public ControlPoint[] GetParameterControlPoints()
        {
            return new ControlPoint[0];
        }

        public void Move(double dX, double dY)
        {
            Start = new Point(Start.X + dX, Start.Y + dY);
            End = new Point(End.X + dX, End.Y + dY);
        }

        public void Rotate(double deltaAngle, Point center)
        {
            // The angle is negated, which matches the sign convention that
            // PathGeometryShape.Rotate and MeasurementShape.Rotate use.
            Start = Start.Rotate(center, -deltaAngle);
            End = End.Rotate(center, -deltaAngle);
        }

        public void Scale(Point anchorPoint, double rotation, double scaleX, double scaleY)
        {
            Start = Start.Scale(anchorPoint, rotation, scaleX, scaleY);
            End = End.Scale(anchorPoint, rotation, scaleX, scaleY);
        }

        public string GenerateXAML()
        {
            // InvariantCulture keeps '.' as the decimal separator whatever the user's locale is.
            // For example, End (3.5,2) gives "L 3.5,2".
            return string.Format(CultureInfo.InvariantCulture, "L {0},{1}", End.X, End.Y);
        }

        public string GenerateOriginXAML(Point origin, Matrix3x2 shapeTransform)
        {
            // End is mapped through the shape's rotation and translation and then made relative to
            // origin. Y is negated so the output follows the same Y-down convention as the path's
            // opening "M" command.
            Vector2 p1 = Matrix3x2.TransformPoint(shapeTransform, End.ToVector2()) - origin.ToVector2();
            return string.Format(CultureInfo.InvariantCulture, "L {0},{1}", p1.X, -p1.Y);
        }

        public object Clone()
        {
            return new LinePathSegment(start, end);
        }

        public IList<Point> GetPoints(double step)
        {
            // The step is ignored, because two endpoints describe a straight line exactly.
            return new List<Point>() { Start, End };
        }
    }
}
