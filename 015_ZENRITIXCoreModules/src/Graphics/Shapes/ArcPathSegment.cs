using ZENRITIX.Data.Model;
using SharpDX.Direct2D1;
using Milabex.Core;
using System;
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

        public void Rotate(double deltaAngle, Point center)
        {
            Start = Start.Rotate(center, -deltaAngle);
            End = End.Rotate(center, -deltaAngle);
        }

        public void Scale(Point anchorPoint, double rotation, double scaleX, double scaleY)
        {
            Start = Start.Scale(anchorPoint, rotation, scaleX, scaleY);
            End = End.Scale(anchorPoint, rotation, scaleX, scaleY);
            Radius = new Size(radius.Width * Math.Abs(scaleX), radius.Height * Math.Abs(scaleY));
        }

        public string GenerateXAML()
        {
            return "";
        }

        public string GenerateOriginXAML(Point origin, SharpDX.Matrix3x2 world)
        {
            return "";
        }

        public object Clone()
        {
            return new ArcPathSegment(start, end, radius);
        }
    }
}
