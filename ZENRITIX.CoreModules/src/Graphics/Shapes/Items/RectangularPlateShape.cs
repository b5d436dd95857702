/*
 * Builds and draws a rectangular plate from the plate's X and Y sizes as four line segments around
 * fixed corners. The corners are computed once in the constructor and reused by Build, the
 * reference-indicator mapping and GetCenter. Draw paints a background fill and an outline on the
 * CompartmentsAndPlates layer, adds a reference dot when the plate is large enough on screen, and
 * draws the name label on the Text layer. DrawThickness reuses the base drawing to paint a fill
 * whose red channel carries the nominal thickness. A properties object is created lazily and
 * receives move and rotate notifications.
 */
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
    public class RectangularPlateShape : PathGeometryShape, IHasProperties,IHasThickness {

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

        /// <summary>
        /// Corner order is (0,0), (X,0), (X,Y), (0,Y), and the segment order and reference mapping
        /// depend on it; the corners are set only in the constructor, so Build does not pick up
        /// later size changes.
        /// </summary>
        private Point[] corners;

        /// <summary>
        /// Created on the first GetProperties call and reused; while it is null, NotifyMove and
        /// NotifyRotate do nothing.
        /// </summary>
        private ZENRITIX.CoreModules.Services.Properties.RectangularPlateProperties _properties;

        #endregion

        #region constructor methods

        public RectangularPlateShape(PlateInfo plate, LayoutManager layoutManager)
            : base(layoutManager) {
            PlateInfo = plate;
            this.Entity = plate;
            this.ObjectType = ObjectType.RectangularPlate;
            this.RenderLayer = RenderLayer.Plates;
            this.StrokeWidth = 1.0;

            this.corners = new Point[4];
            this.corners[0] = new Point(0.0, 0.0);
            this.corners[1] = new Point(plate.RectangularPlateSizeX, 0.0);
            this.corners[2] = new Point(plate.RectangularPlateSizeX, plate.RectangularPlateSizeY);
            this.corners[3] = new Point(0.0, plate.RectangularPlateSizeY);

            this.IsClosedPath = true;
            // Build runs last, after the corners exist, because it reads them.
            Build();
        }

        #endregion

        #region overridden methods

        public override void Build() {
            this.PathSegments.Clear();

            // The four edges run clockwise through the corners, the last one back to the origin,
            // and form a closed rectangle.
            PathSegments.Add(new LinePathSegment(corners[0], corners[1]));
            PathSegments.Add(new LinePathSegment(corners[1], corners[2]));
            PathSegments.Add(new LinePathSegment(corners[2], corners[3]));
            PathSegments.Add(new LinePathSegment(corners[3], corners[0]));
            this.IsClosedPath = true;

            base.Build();
        }

        /// <summary>
        /// Clearing the list leaves the plate with no control points.
        /// </summary>
        protected override void CreateControlPoints() {
            this.ControlPoints.Clear();
        }

        /// <summary>
        /// The nominal thickness is truncated to an int and used as the red channel, with green and
        /// blue zero; for example 12.7 becomes red 12. The fill is drawn with no stroke, an
        /// identity transform, and not inverted. FillColor and StrokeWidth stay changed afterwards.
        /// </summary>
        public void DrawThickness(Direct2DSurface direct2DSurface, double displayZoom) {
            var t = (int)(Entity as PlateInfo).NominalThickness;
            this.FillColor = new SharpDX.Color(t, 0, 0);
            this.StrokeWidth = 0;
            base.Draw(direct2DSurface, displayZoom, Matrix3x2.Identity, RenderLayer.CompartmentsAndPlates,false);
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer,bool inverted) {
            float invScale = (float)(1.0 / displayZoom);

            float w = (float)this.Bounds.Width * invScale;
            float h = (float)this.Bounds.Height * invScale;
            

            // Each pass sets its own fill and stroke first, so values left by DrawThickness or an
            // earlier pass do not carry over into these two passes.
            if (renderLayer == RenderLayer.CompartmentsAndPlates) {
                if (!LayoutManager.Settings.HidePlateBackgrounds) {
                    this.FillColor = LayoutManager.Settings.PlateBackgroundColor;
                    this.StrokeWidth = 0.0;
                    
                    base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);

                }

                if (!LayoutManager.Settings.HidePlateOutlines) {
                    this.FillColor = null;
                    // The outline is black when inverted and white otherwise, with no fill.
                    this.StrokeColor = inverted?Color.Black:Color.White;
                    this.StrokeWidth = 1.0;
                    base.Draw(surface, displayZoom, globalTransform, renderLayer,inverted);
                }
            }

            // Both pushes are matched by the two pops at the end, which run on every layer.
            surface.PushTransform(globalTransform);
            surface.PushTransform(WorldMatrix);

            if (renderLayer == RenderLayer.CompartmentsAndPlates) {
                // The dot appears only when both scaled sizes are above 20; its radius is 3
                // divided by invScale.
                if (!LayoutManager.Settings.HidePlateReferenceIndicators && w>MIN_REFERENCE_VISIBILITY_SCALED_WIDTH && h > MIN_REFERENCE_VISIBILITY_SCALED_HEIGHT) {

                    var brush = surface.GetBrush(Color.Orange);
                    Point point = new Point(0, 0);
                    // Forward references map to the corners at y = 0 and aft references to the
                    // corners at y = Y; upper flanges take x = 0 and lower flanges x = X. Any
                    // other value leaves the dot at the origin.
                    switch ((PlateReference)PlateInfo.PlateReference) {
                        case PlateReference.FwdUpperFlange:
                            point = corners[0];
                            break;
                        case PlateReference.FwdLowerFlange:
                            point = corners[1];
                            break;
                        case PlateReference.AftUpperFlange:
                            point = corners[3];
                            break;
                        case PlateReference.AftLowerFlange:
                            point = corners[2];
                            break;
                    }

                    surface.FillEllipse(new Ellipse(point.ToVector2WithInvertedY(), 3.0f / invScale, 3.0f / invScale), brush);
                }
            }

            if (renderLayer == RenderLayer.Text) {

                if (!LayoutManager.Settings.HideLabels) {

                    // The label is anchored at the corner average with Y inverted. Unlike the
                    // reference dot, it has no minimum-size check.
                    surface.DrawLabel(GetCenter().InvertY().ToVector2(),
                                      PlateInfo.Name,
                                      "",
                                      GetDefaultTextBrush(surface, inverted),
                                      GetDefaultStrokeBrush(surface, inverted),
                                      invScale, Bounds.ToRectangleF(), Milabex.Graphics.Direct2D.LabelHideMode.OffScreen, true);
                }
            }

            surface.PopTransform();
            surface.PopTransform();
        }

        public override object GetProperties() {
            if (_properties == null) {

                _properties = new ZENRITIX.CoreModules.Services.Properties.RectangularPlateProperties(this, PlateInfo,LayoutManager);
            }

            return _properties;
        }

        public override bool AllowScale() {
            return false;
        }

        /// <summary>
        /// Averages the four corners, which gives (X/2, Y/2); for a 200 by 100 plate that is (100,
        /// 50).
        /// </summary>
        public Point GetCenter() {
            double x=0.0, y=0.0;
            for (var i = 0; i < 4; i++) {
                x += this.corners[i].X;
                y += this.corners[i].Y;
            }
            return new Point(x / 4.0, y / 4.0);
        }

        /// <summary>
        /// Raises the position change notices only once a properties object exists.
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
