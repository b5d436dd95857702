/*
 * Represents one quadratic Bézier piece of a path: a start point, an end point and a single
 * control point, Parameter1, that bends the curve. A segment can add itself to a Direct2D geometry
 * sink and export itself as a XAML path command. It also exposes its points as control-point
 * handles and can be moved, rotated or scaled in place. GetPoint and GetPoints sample it into a
 * polyline through the Bernstein formula.
 */
using System;
using System.Collections.Generic;
using Point = System.Windows.Point;

using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D;

using ZENRITIX.Data;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Color = SharpDX.Color;
using PointF = SharpDX.Vector2;
using RectangleF = SharpDX.RectangleF;

using Colors = SharpDX.Color;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class BezierPathSegment: IPathSegment, ICloneable
    {
        #region Variables

        private Point start;
        private Point end;
        private Point parameter1;

        #endregion

        #region Constructors

        /// <summary>
        /// Parameter1 stays at (0, 0) until CreateParameters or the property sets it.
        /// </summary>
        public BezierPathSegment(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public BezierPathSegment(Point start, Point end, Point parameter)
        {
            this.start = start;
            this.end = end;
            parameter1 = parameter;
        }

        #endregion

        #region Properties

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

        public Point Parameter1
        {
            get { return parameter1; }
            set { parameter1 = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Places the control point at the midpoint of the straight line, so the curve starts out
        /// straight: start (0, 0) and end (10, 4) give (5, 2).
        /// </summary>
        public void CreateParameters()
        {
            parameter1 = new Point( start.X + (end.X - start.X) / 2.0, start.Y + (end.Y - start.Y) / 2.0);
        }

        /// <summary>
        /// Only the control and end points are passed. The curve continues from the sink's current
        /// point, which must already be at Start, and Y is flipped like the other drawing code.
        /// </summary>
        public void CreateGeometry(GeometrySink geometrySink)
        {
            var bezierSegment = new QuadraticBezierSegment() { Point1 = Parameter1.ToVector2WithInvertedY(), Point2 = end.ToVector2WithInvertedY() };

            geometrySink.AddQuadraticBezier(bezierSegment);
        }

        public ControlPoint[] GetEndControlPoints() {
            return new ControlPoint[] {
                new ControlPoint(this, () => Start, ControlPointBehavior.Notation), 
                new ControlPoint(this, () => End, ControlPointBehavior.Notation)
            };
        }

        public ControlPoint[] GetParameterControlPoints() {
            return new ControlPoint[] {
                new ControlPoint(this, () => Parameter1, ControlPointBehavior.Parameter), 
            };
        }

        public void Move(double dX, double dY)
        {
            Start = new Point(Start.X + dX, Start.Y + dY);
            End = new Point(End.X + dX, End.Y + dY);
            Parameter1 = new Point(Parameter1.X + dX, Parameter1.Y + dY);
        }

        public void Rotate(double deltaAngle, Point center)
        {
            // All three points turn by the same negated angle about center, so the curve keeps its
            // shape.
            Start = Start.Rotate(center, -deltaAngle);
            End = End.Rotate(center, -deltaAngle);
            Parameter1 = Parameter1.Rotate(center, -deltaAngle);
        }

        public void Scale(Point anchorPoint, double rotation, double scaleX, double scaleY)
        {
            Start = Start.Scale(anchorPoint, rotation, scaleX, scaleY);
            End = End.Scale(anchorPoint, rotation, scaleX, scaleY);
            Parameter1 = Parameter1.Scale(anchorPoint, rotation, scaleX, scaleY);
        }

        /// <summary>
        /// Emits a Q path command without its start point. Invariant culture ensures decimals
        /// always use a dot, and Y is written as stored.
        /// </summary>
        public string GenerateXAML()
        {
            return FormattableString.Invariant($"Q {Parameter1.X},{Parameter1.Y} {End.X},{End.Y}");
        }

        /// <summary>
        /// Maps both points through shapeTransform, makes them relative to origin, and negates Y on
        /// output, unlike GenerateXAML.
        /// </summary>
        public string GenerateOriginXAML(Point origin, Matrix3x2 shapeTransform) {
            var tEnd = Matrix3x2.TransformPoint(shapeTransform, End.ToVector2()) - origin.ToVector2();
            var tP1 = Matrix3x2.TransformPoint(shapeTransform, Parameter1.ToVector2()) - origin.ToVector2();

            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Q {0},{1} {2},{3}", tP1.X, -tP1.Y, tEnd.X, -tEnd.Y);
        }

        public object Clone()
        {
            // Point is a struct, so the copy shares no state with this segment.
            return new BezierPathSegment(start, end) { Parameter1 = parameter1 };
        }

        /// <summary>
        /// Quadratic Bernstein form; at t = 0.5 it gives 0.25·Start + 0.5·Parameter1 + 0.25·End.
        /// </summary>
        private Point GetPoint(double t)
        {
            double x = (1 - t) * (1 - t) * Start.X + 2 * (1 - t) * t * Parameter1.X + t * t * End.X;
            double y = (1 - t) * (1 - t) * Start.Y + 2 * (1 - t) * t * Parameter1.Y + t * t * End.Y;

            return new Point(x, y);
        }

        /// <summary>
        /// step must be positive, or t never passes 1 and the loop does not end. Repeated addition
        /// can stop just short of 1. With step 0.1 the last sample is at t ≈ 0.9999999999999999, so
        /// the exact end point is appended. With step 0.25, t reaches 1.0 exactly and no extra
        /// point is added.
        /// </summary>
        public IList<Point> GetPoints(double step)
        {
            List<Point> points = new List<Point>();

            double t = 0;
            for (t = 0.0; t <= 1.0; t += step)
            {
                points.Add(GetPoint(t));
            }

            if (points.Count == 0 || points[points.Count - 1] != End)
                points.Add(GetPoint(1.0));

            return points;
        }
        #endregion
    }
}
