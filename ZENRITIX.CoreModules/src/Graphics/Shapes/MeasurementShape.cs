/*
 * Draws and edits a two-point distance measurement kept in a Measurement entity. The entity's
 * StartX/StartY/EndX/EndY fields are the only storage, so every setter and transform writes to
 * them directly and then recomputes the bounds. Drawing flips Y into Direct2D space and draws a
 * double-headed arrow, with a length label only when the measurement belongs to the active view or
 * to no view.
 */
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Core;
using SharpDX;
using SharpDX.Direct2D1;
using System.ComponentModel;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class MeasurementShape : BaseShape, ISelectable, IRotatable, IHasProperties
    {
        /// <summary>
        /// The hit-test tolerance in world units before zoom is applied. InActualBounds multiplies
        /// it by the renderer's DisplayZoom.
        /// </summary>
        private const double DISTANCE_FUDGE = 5;
        private Measurement measurement;
        private MeasurementProperties myProperties;
        private const double LABEL_UNIT_THRESHOLD = 0.1;

        public MeasurementShape(Measurement measurement, LayoutManager layoutManager) : base(layoutManager)
        {
            this.measurement = measurement;
            this.Entity = measurement;
            ObjectType = ObjectType.Measurement;
            RenderLayer = RenderLayer.ViewSpecific;
            Scale = new Vector2(1);
            // The lambdas read the entity each time they run, so the control points follow later
            // edits made through Move and Rotate.
            ControlPoints.Add(new ControlPoint(this, () => StartPoint, ControlPointBehavior.Snap));
            ControlPoints.Add(new ControlPoint(this, () => EndPoint, ControlPointBehavior.Snap));
        }

        public Point StartPoint
        {
            get { return new Point(measurement.StartX, measurement.StartY); }
            set 
            {
                measurement.StartX = value.X;
                measurement.StartY = value.Y;
                CalculateBounds();
            }
        }
        public Point EndPoint
        {
            get { return new Point(measurement.EndX, measurement.EndY); }
            set 
            { 
                measurement.EndX = value.X;
                measurement.EndY = value.Y; 
                CalculateBounds();
            }
        }

        public override void CalculateBounds()
        {
            // Rect(Point, Point) builds the rectangle that encloses both points, so it works
            // whichever way the measurement points. For example, start (10,5) and end (2,8) give
            // X=2, Y=5, W=8, H=3.
            WorldBounds = new Rect(StartPoint, EndPoint);
            // Local bounds start at the origin and have the same size as the world bounds.
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }

        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            Point p1 = new Point(measurement.StartX, measurement.StartY);
            Point p2 = new Point(measurement.EndX, measurement.EndY);
            double distance = Milabex.Maths.Geometry.LineToPointDistance(p1, p2, worldPosition, true);
            // With a renderer DisplayZoom of 2, a click counts as a hit within 10 units of the
            // segment.
            return distance < DISTANCE_FUDGE * LayoutManager.Renderer.DisplayZoom;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);
            // For example, with displayZoom 0.5, deltaZoom is 2 and strokeWidth is 1, so the line
            // width grows and shrinks with the zoom.
            float deltaZoom = (float)(1 / displayZoom);
            float strokeWidth = (float)(2 / deltaZoom);
            Vector2 p1 = new Vector2((float)measurement.StartX, (float)-measurement.StartY);
            Vector2 p2 = new Vector2((float)measurement.EndX, (float)-measurement.EndY);
            Vector2 direction = p2 - p1;
            direction.Normalize();
            // A ViewId of 0 is treated as showing in every view. Measurements that belong to other
            // views are drawn in the disabled brush without a label.
            if (measurement.ViewId == 0 || measurement.ViewId == LayoutManager.Renderer.ActiveView.Id)
            {
                Brush ariaSelectBrush = GetDefaultStrokeBrush(surface, inverted);
                Brush ariaSelectInfoBrush = GetDefaultTextBrush(surface, inverted);
                surface.DrawLine(p1, p2, ariaSelectBrush, strokeWidth);
                surface.DrawArrow(p1, p1 - p2, ariaSelectBrush, distance: 8, strokeWidth: deltaZoom);
                surface.DrawArrow(p2, p2 - p1, ariaSelectBrush, distance: 8, strokeWidth: deltaZoom);
                Vector2 center = p1 + ((p2 - p1) / 2);
                // The label is the segment length in world units. The flip to negative Y does not
                // change it.
                float magnitude = (p2 - p1).Length();
                string labelText = LayoutManager.MeasurementUnit.GetLabelText(magnitude, LABEL_UNIT_THRESHOLD);
                surface.DrawLabel(center, labelText, "", ariaSelectInfoBrush, ariaSelectBrush, deltaZoom, WorldBounds.ToRectangleF(), LabelHideMode.Always, true);
            }
            else
            {
                Brush brush = GetDisabledBrush(surface);
                surface.DrawLine(p1, p2, brush, strokeWidth);
                surface.DrawArrow(p1, p1 - p2, brush, distance: 8, strokeWidth: deltaZoom);
                surface.DrawArrow(p2, p2 - p1, brush, distance: 8, strokeWidth: deltaZoom);
            }
            surface.PopTransform();
        }

        public override void Move(double dX, double dY)
        {
            // Only the entity is shifted. CalculateBounds then refreshes WorldBounds and raises
            // the change event.
            measurement.StartX = measurement.StartX + dX;
            measurement.StartY = measurement.StartY + dY;
            measurement.EndX = measurement.EndX + dX;
            measurement.EndY = measurement.EndY + dY;
            CalculateBounds();
        }

        public void Rotate(double deltaAngle, Point center)
        {
            Point p1 = new Point(measurement.StartX, measurement.StartY);
            Point p2 = new Point(measurement.EndX, measurement.EndY);
            // The angle is negated, the same convention LinePathSegment uses, so measurements
            // rotate together with the paths in a selection.
            Point rotatedP1 = p1.Rotate(center, -deltaAngle);
            Point rotatedP2 = p2.Rotate(center, -deltaAngle);
            measurement.StartX = rotatedP1.X;
            measurement.StartY = rotatedP1.Y;
            measurement.EndX = rotatedP2.X;
            measurement.EndY = rotatedP2.Y;
            CalculateBounds();
        }

        [Browsable(false)]
        public override StrokeRenderingMode StrokeRenderingMode { get; set; }

        public void SetRotation(double angle)
        {
        }

        public bool AllowRotate()
        {
            return true;
        }

        public override object GetProperties()
        {
            // The properties object is created once and cached, so later calls return the same
            // instance.
            if (myProperties == null)
                myProperties = new MeasurementProperties(this, this.LayoutManager);
            return myProperties;
        }
    }
}
