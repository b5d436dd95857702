/*
 * Builds and draws an annular plate as one closed path: a trapezoid whose two sloped sides have
 * the plate's annular length, closed along its open edge by a circular arc, all derived from three
 * PlateInfo lengths. Build works out the slope angle and the trapezoid height, lays out four
 * segments from the local origin and hands them to the base class for geometry. Draw relies on
 * that segment order to find the arc and the reference corners. A properties object is created
 * lazily and is the only receiver of move and rotate notifications.
 */
using System;
using System.Windows;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Core;
using Milabex.WPF.DataBinding;
using SharpDX;
using SharpDX.Direct2D1;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes.Items
{
    public class AnnularPlateShape : PathGeometryShape, IHasProperties {

        private const double REFERENCE_INDICATOR_SIZE = 8.0;

        private const double MIN_LABEL_VISIBILITY_SCALED_WIDTH = 15;
        private const double MIN_LABEL_VISIBILITY_SCALED_HEIGHT = 15;

        private const double MIN_REFERENCE_VISIBILITY_SCALED_WIDTH = 20;
        private const double MIN_REFERENCE_VISIBILITY_SCALED_HEIGHT = 20;

        #region properties

        public PlateInfo PlateInfo {
            get;
            private set;
        }

        #endregion

        #region constructor methods

        /// <summary>
        /// PlateInfo must be assigned before Build runs, because Build reads its three lengths; the
        /// same object also becomes the shape's Entity.
        /// </summary>
        public AnnularPlateShape(PlateInfo plateInfo, LayoutManager layoutManager)
            : base(layoutManager) {
                this.PlateInfo = plateInfo;
                this.Entity = plateInfo;
            this.ObjectType = ObjectType.AnnularPlate;
            this.RenderLayer = RenderLayer.Plates;

            Build();
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// Clearing the list leaves the plate with no control points, so no handles are offered for
        /// it.
        /// </summary>
        protected override void CreateControlPoints() {
            this.ControlPoints.Clear();
        }

        /// <summary>
        /// Created on the first GetProperties call and reused afterwards; while it is null,
        /// NotifyMove and NotifyRotate raise nothing.
        /// </summary>
        private ZENRITIX.CoreModules.Services.Properties.AnnularPlateProperties _properties;

        public double AnnularAngle { get; private set; }
        public double AnnularWidth { get; private set; }

        /// <summary>
        /// Worked example: length 10, base length 4, annular length 5 gives halfDiff 3, angle
        /// asin(0.6) ≈ 0.6435 rad, width 3/0.75 = 4, points (0,0), (3,-4), (7,-4), (10,0) and arc
        /// radius 5/0.6 ≈ 8.33.
        /// </summary>
        public override void Build() {

            // Horizontal inset of each sloped side, so the outer length is split as halfDiff +
            // base + halfDiff.
            double halfDiff = (PlateInfo.AnnularPlateLength - PlateInfo.AnnularPlateBaseLength) / 2.0;

            // sin(angle) = halfDiff / annular length and width = halfDiff / tan(angle) = annular
            // length × cos(angle), so each sloped side comes out exactly the annular length. If
            // halfDiff is larger than the annular length, Math.Asin returns NaN; if halfDiff is
            // zero, the width becomes 0/0, which is NaN.
            this.AnnularAngle = CalculateAnnularAngle(halfDiff);
            this.AnnularWidth = CalculateAnnularWidth(halfDiff, AnnularAngle);

            Point start = new Point(0,0);
            Point p1 = new Point(start.X + halfDiff, start.Y - AnnularWidth);
            Point p2 = new Point(p1.X + PlateInfo.AnnularPlateBaseLength, p1.Y);
            // end.X works out to the full AnnularPlateLength and end.Y to zero, so the arc chord
            // runs along the x axis from the origin.
            Point end = new Point(p2.X + halfDiff, p2.Y + AnnularWidth);

            // Half the chord divided by sin(angle) gives the radius of the circle through both
            // chord ends at that angle.
            double radius = PlateInfo.AnnularPlateLength / 2.0 / Math.Sin(AnnularAngle);

            this.PathSegments.Clear();
            this.PathSegments.Add(new LinePathSegment(start,p1));
            this.PathSegments.Add(new LinePathSegment(p1,p2));
            this.PathSegments.Add(new LinePathSegment(p2,end));
            // The arc closes the path from end back to start and must stay at index 3, because
            // Draw reads PathSegments[3] as an ArcPathSegment.
            this.PathSegments.Add(new ArcPathSegment(end,start,new Size(radius,radius)));

            base.IsClosedPath = true;

            base.Build();
        }

        private double CalculateAnnularAngle(double halfDiff) {
            return Math.Asin(halfDiff / PlateInfo.AnnularPlateAnnularLength);
        }

        private double CalculateAnnularWidth(double halfDiff, double annularAngle) {
            return halfDiff / Math.Tan(annularAngle);
        }

        public override object GetProperties() {
            if (_properties == null) {
                _properties = new ZENRITIX.CoreModules.Services.Properties.AnnularPlateProperties(this, PlateInfo,LayoutManager);
            }
            return _properties;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted) {

            // With plates hidden, nothing is drawn on any layer, not even the label.
            if (LayoutManager.Settings.HidePlates) {
                return;
            }

            // w and h below are the local bounds multiplied by this factor and are compared with
            // the label thresholds.
            float invScale = (float)(1.0 / displayZoom);

            float w = (float)this.Bounds.Width * invScale;
            float h = (float)this.Bounds.Height * invScale;

            var arc = (this.PathSegments[3] as ArcPathSegment);
            // Midpoint of the arc's chord, which is (length / 2, 0) in local coordinates; it
            // anchors the name label.
            var center = new Point((arc.End.X + arc.Start.X) / 2.0, (arc.End.Y + arc.Start.Y) / 2.0);

            // Two base passes: first a fill with no stroke, skipped when backgrounds are hidden,
            // then an outline with no fill, black when inverted and white otherwise.
            if (renderLayer == RenderLayer.CompartmentsAndPlates) {
                if (!LayoutManager.Settings.HidePlateBackgrounds) {
                    this.FillColor = LayoutManager.Settings.PlateBackgroundColor;
                    this.StrokeWidth = 0;
                    base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);
                }

                this.FillColor = null;
                this.StrokeColor = inverted ? Color.Black : Color.White;
                this.StrokeWidth = 1.0;
                base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);
            }

            // These two pushes are balanced by the two pops at the end, which run on every layer.
            surface.PushTransform(globalTransform);
            surface.PushTransform(WorldMatrix);

            if (renderLayer == RenderLayer.CompartmentsAndPlates) {
                if (!LayoutManager.Settings.HidePlateReferenceIndicators) {

                    var brush = surface.GetBrush(Color.Orange);
                    Point point = new Point(0, 0);
                    // FwdUpperFlange marks p1 and FwdLowerFlange marks p2; any other value leaves
                    // the dot at the origin, which is the path start.
                    switch ((PlateReference)PlateInfo.PlateReference) {
                        case PlateReference.FwdUpperFlange:
                            point = PathSegments[1].Start;
                            break;
                        case PlateReference.FwdLowerFlange:
                            point = PathSegments[2].Start;
                            break;
                    }

                    surface.FillEllipse(new Ellipse(point.ToVector2WithInvertedY(), 2.5f / invScale, 2.5f / invScale), brush);
                }
            }

            if (!LayoutManager.Settings.HideLabels) {
                if (renderLayer == RenderLayer.Text) {
                    // The label is shown only when both scaled sizes are above 15.
                    if (w > MIN_LABEL_VISIBILITY_SCALED_WIDTH && h > MIN_LABEL_VISIBILITY_SCALED_HEIGHT) {

                        surface.DrawLabel(center.ToVector2WithInvertedY(),
                                          PlateInfo.Name,
                                          "",
                                          GetDefaultTextBrush(surface, inverted),
                                          GetDefaultStrokeBrush(surface, inverted),
                                          invScale, WorldBounds.ToRectangleF(), Milabex.Graphics.Direct2D.LabelHideMode.OffScreen, true);
                    }
                }
            }
            surface.PopTransform();
            surface.PopTransform();
        }

        public override bool AllowScale() {
            return false;
        }

        /// <summary>
        /// Any position counts as inside, whatever the zoom.
        /// </summary>
        public override bool InActualBounds(Point worldPosition, double displayZoom) {
            return true;
        }

        /// <summary>
        /// The position and rotation notifications below only reach an already created properties
        /// object.
        /// </summary>
        public override void NotifyMove() {
            if (_properties != null) {
                _properties.RaisePropertyChanged("PositionX");
                _properties.RaisePropertyChanged("PositionY");
            }
        }

        public override void NotifyRotate() {
            if (_properties != null) {
                _properties.RaisePropertyChanged("Rotation");
            }
        }

        #endregion
    }
}
