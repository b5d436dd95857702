/*
 * One segment of a drawable path running from Start to End. It adds itself to a Direct2D geometry
 * sink and exposes end and parameter control points for editing. It can be moved, rotated and
 * scaled in place, exported as XAML, and sampled into points at a given step.
 */
using SharpDX.Direct2D1;
using System.Collections.Generic;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public interface IPathSegment
    {
        Point Start { get; set; }

        Point End { get; set; }

        void CreateGeometry(GeometrySink geometrySink);

        ControlPoint[] GetEndControlPoints();

        ControlPoint[] GetParameterControlPoints();

        void Move(double dX, double dY);

        void Rotate(double deltaAngle, Point center);

        void Scale(Point anchorPoint, double rotation, double scaleX, double scaleY);
        
        void CreateParameters();

        string GenerateXAML();

        string GenerateOriginXAML(Point origin, SharpDX.Matrix3x2 world);

        IList<Point> GetPoints(double step);
    }
}
