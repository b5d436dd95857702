/*
 * Represents an elliptical arc path segment from a start point to an end point with given radii.
 * CreateGeometry adds it to a Direct2D geometry sink as a small counter-clockwise arc with Y
 * inverted, and GetPoints samples the same arc numerically. Move, Rotate and Scale transform both
 * endpoints in place, and Scale also resizes the radii. The two endpoints are exposed as control
 * points, and no parameter control points are offered.
 */
using ZENRITIX.Data.Model;
using SharpDX.Direct2D1;
using Milabex.Core;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class ArcPathSegment : IPathSegment, ICloneable
    {
        private Point start;
        private Point end;
        private Size radius;

        public ArcPathSegment(Point start, Point end, Size radius)
        {
            this.start = start;
            this.end = end;
            this.radius = radius;
        }

        public Size Radius
        {
            get { return radius; }
            set { radius = value; }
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
            // Direct2D draws an arc from the sink's current point, so only the end point is passed
            // and the start must already be the figure's current point.
            geometrySink.AddArc(new ArcSegment()
            {
                Point = end.ToVector2WithInvertedY(),
                SweepDirection = SharpDX.Direct2D1.SweepDirection.CounterClockwise,
                ArcSize = SharpDX.Direct2D1.ArcSize.Small,
                RotationAngle = 0,
                Size = new SharpDX.Size2F((float)radius.Width, (float)radius.Height)
            });
        }

        public ControlPoint[] GetEndControlPoints()
        {
            // Each control point gets a lambda that reads the current Start or End.
            return new ControlPoint[]
            {
                new ControlPoint(this, () => this.Start, ControlPointBehavior.Always),
                new ControlPoint(this, () => this.End, ControlPointBehavior.Always)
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

        /// <summary>
        /// Points are rotated by the negated delta about the centre, while the radii and the arc's
        /// zero axis rotation stay unchanged.
        /// </summary>
        public void Rotate(double deltaAngle, Point center)
        {
            Start = Start.Rotate(center, -deltaAngle);
            End = End.Rotate(center, -deltaAngle);
        }

        public void Scale(Point anchorPoint, double rotation, double scaleX, double scaleY)
        {
            Start = Start.Scale(anchorPoint, rotation, scaleX, scaleY);
            End = End.Scale(anchorPoint, rotation, scaleX, scaleY);
            // Radii use absolute factors, so a negative (mirroring) scale keeps them positive; the
            // rotation argument affects the points only.
            Radius = new Size(radius.Width * Math.Abs(scaleX), radius.Height * Math.Abs(scaleY));
        }

        /// <summary>
        /// Both XAML methods return an empty string.
        /// </summary>
        public string GenerateXAML()
        {
            return "";
        }

        public string GenerateOriginXAML(Point origin, SharpDX.Matrix3x2 world)
        {
            return "";
        }

        /// <summary>
        /// Samples the arc that CreateGeometry draws (small arc, counter-clockwise in the Y-inverted
        /// drawing space, no axis rotation) at parameter steps of <paramref name="step"/> from Start to End.
        /// </summary>
        public IList<Point> GetPoints(double step)
        {
            var points = new List<Point>();

            // Work in the drawing space (Y inverted), as the geometry does.
            double x1 = start.X, y1 = -start.Y, x2 = end.X, y2 = -end.Y;
            double rx = Math.Abs(radius.Width), ry = Math.Abs(radius.Height);

            // A zero radius or coincident endpoints give no usable arc, so only the two endpoints
            // are returned.
            if (rx == 0 || ry == 0 || (x1 == x2 && y1 == y2))
            {
                points.Add(start);
                points.Add(end);
                return points;
            }

            // Endpoint to centre parameterisation (small arc, negative sweep).
            double hx = (x1 - x2) / 2.0, hy = (y1 - y2) / 2.0;
            // A lambda above 1 means the radii are too small to reach both endpoints, so both
            // radii are scaled by its square root and the arc just spans them. For radii 1 and
            // points 4 apart, hx is 2, lambda is 4, and the radii become 2.
            double lambda = (hx * hx) / (rx * rx) + (hy * hy) / (ry * ry);
            if (lambda > 1)
            {
                rx *= Math.Sqrt(lambda);
                ry *= Math.Sqrt(lambda);
            }

            double num = rx * rx * ry * ry - rx * rx * hy * hy - ry * ry * hx * hx;
            double den = rx * rx * hy * hy + ry * ry * hx * hx;
            // The negative root picks the centre for the small arc with negative sweep. Math.Max
            // stops rounding from taking the root of a slightly negative value, which would give
            // NaN; den is zero only for coincident endpoints, which are excluded above.
            double coef = -Math.Sqrt(Math.Max(0, num / den));
            double cxp = coef * rx * hy / ry;
            double cyp = coef * -ry * hx / rx;
            double cx = cxp + (x1 + x2) / 2.0;
            double cy = cyp + (y1 + y2) / 2.0;

            double theta1 = Math.Atan2((hy - cyp) / ry, (hx - cxp) / rx);
            double theta2 = Math.Atan2((-hy - cyp) / ry, (-hx - cxp) / rx);
            // The sweep is brought into (-2π, 0], so angles always decrease from theta1 towards
            // theta2.
            double sweep = theta2 - theta1;
            while (sweep > 0) sweep -= 2 * Math.PI;
            while (sweep <= -2 * Math.PI) sweep += 2 * Math.PI;

            // step must be positive or the loop never ends, and the end point is included only
            // when repeated addition keeps t at or below 1. Example: start (0,0), end (2,0) and
            // radii 1 give centre (1,0), theta1 π and sweep -π, so t=0.5 yields (1,-1) once Y is
            // negated back.
            for (double t = 0.0; t <= 1.0; t += step)
            {
                double angle = theta1 + sweep * t;
                points.Add(new Point(cx + rx * Math.Cos(angle), -(cy + ry * Math.Sin(angle))));
            }

            return points;
        }

        public object Clone()
        {
            return new ArcPathSegment(start, end, radius);
        }
    }
}
