/*
 * Provides the shared state and behaviour of drawable shapes: a position, scale and rotation that
 * together form WorldMatrix, plus stroke, fill and label colours, a z-order, control points and
 * view membership. Most of this state is mirrored into a persistent IShapeEntity. Assigning Entity
 * loads its values into the shape, and later changes made through the properties write back to
 * that entity when one is set. Changing Position, Scale or Rotation rebuilds WorldMatrix, calls
 * the subclass's CalculateBounds and raises BoundsChanged, in that order, so bounds are always
 * computed against the current matrix. Subclasses supply Draw and CalculateBounds and use the
 * protected brush and stroke-width helpers while drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data;
using ZENRITIX.Data.Model;
using Milabex.Collections;
using Milabex.Core;
using Milabex.Graphics;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Core;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Point = System.Windows.Point;
using PointF = SharpDX.Vector2;
using RectangleF = SharpDX.RectangleF;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using Color = SharpDX.Color;
using Colors = SharpDX.Color;

namespace ZENRITIX.CoreModules.Graphics.Shapes {
    /// <summary>
    /// Subclasses must be able to run CalculateBounds as soon as Entity or any transform property
    /// is assigned, including while their own constructor is still running.
    /// </summary>
    public abstract class BaseShape : IShape, IQuadObject, IMovable, IHasProperties, IGroupable {
        #region Constants

        private const int MIN_BOUNDS_SIZE = 6;

        #endregion Constants

        #region Variables

        private IShapeEntity entity;
        private Color? strokeColor;
        private Color? labelColor;
        private Color? fillColour;
        private double strokeWidth;

        public const double DEFAULT_STROKE_WIDTH = 2.0;

        /// <summary>
        /// Edge length of a control-point handle before zoom compensation; DrawControlPoints
        /// multiplies it by the display zoom.
        /// </summary>
        private const float CONTROL_POINT_SIZE = 8;

        #endregion Variables

        #region Constructors

        public BaseShape(LayoutManager layoutManager) {
            // Entity is still null here, so this setter stores nothing. The effective mode comes
            // from Entity.StrokeScaling once an entity is assigned, and reads as Fixed until then.
            StrokeRenderingMode = StrokeRenderingMode.Fixed;
            LayoutManager = layoutManager;
        }

        #endregion Constructors

        #region Events

        public event EventHandler BoundsChanged;

        #endregion Events

        #region Methods

        public abstract void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert);
        public abstract void CalculateBounds();

        #endregion Methods


        #region Properties

        public ObjectType ObjectType { get; set; }
        private RenderLayer renderLayer = RenderLayer.Content;

        public RenderLayer RenderLayer
        {
            get { return renderLayer; }
            set { renderLayer = value; }
        }

        public IShapeEntity Entity {
            get { return entity; }
            // Assigning null throws, because the entity's fields are read straight away.
            set {
                // The field is assigned first so that the property setters below write their
                // normalised values back into this same entity.
                entity = value;

                // A blank colour string leaves the shape's current colour as it is rather than
                // clearing it.
                if (!string.IsNullOrWhiteSpace(entity.StrokeColor)) {
                    StrokeColor = ColorHelper.FromHTMLFormattedString(entity.StrokeColor);
                }

                if (!string.IsNullOrWhiteSpace(entity.LabelColor)) {
                    LabelColor = ColorHelper.FromHTMLFormattedString(entity.LabelColor);
                }

                if (!string.IsNullOrWhiteSpace(entity.FillColor)) {
                    FillColor = ColorHelper.FromHTMLFormattedString(entity.FillColor);
                }

                StrokeWidth = entity.StrokeWidth;
                ZIndex = entity.ZIndex;
                // Position is applied before Scale and Rotation. Because the Position setter
                // always recomputes, WorldMatrix and bounds are refreshed even when the later two
                // equal their current values.
                Position = new PointF((float) entity.PositionX, (float) entity.PositionY);
                Scale = new PointF((float) entity.ScaleX, (float) entity.ScaleY);
                Rotation = (float) entity.Rotation;
                
            }
        }

        public virtual void Build() {

        }

        /// <summary>
        /// Builds a new persistent shape with an identity transform and the default stroke, and
        /// loads it through the Entity setter so the shape's own fields take the same values.
        /// LayoutManager.Layout must not be null.
        /// </summary>
        protected void CreateEntity() {
            Entity = new ZENRITIX.Data.EF.Shape {
                LayoutId = LayoutManager.Layout.Id,
                ScaleX = 1,
                ScaleY = 1,
                Rotation = 0,
                PositionX = 0,
                PositionY = 0,
                StrokeWidth = DEFAULT_STROKE_WIDTH,
                StrokeColor = "#FF8C8C8C"
            };
        }

        /// <summary>
        /// Stored only as the entity's StrokeScaling flag: true maps to Scaled and false to Fixed.
        /// With no entity, reads return Fixed and writes are dropped.
        /// </summary>
        public virtual StrokeRenderingMode StrokeRenderingMode {
            get {
                if (Entity == null) {
                    return StrokeRenderingMode.Fixed;
                }

                return Entity.StrokeScaling ? StrokeRenderingMode.Scaled : StrokeRenderingMode.Fixed;
            }
            set {
                if (Entity != null) {
                    switch (value) {
                        case StrokeRenderingMode.Fixed:
                            Entity.StrokeScaling = false;
                            break;
                        case StrokeRenderingMode.Scaled:
                            Entity.StrokeScaling = true;
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Reads and writes go straight to Entity, so an entity must be assigned before this is
        /// used.
        /// </summary>
        public virtual int? GroupId {
            get { return Entity.GroupId; }
            set { Entity.GroupId = value; }
        }

        public Color? StrokeColor {
            get { return strokeColor; }
            set {
                // Equal values are ignored, so assigning the current colour does not touch the
                // entity. A null colour clears the entity's string.
                if (strokeColor != value) {
                    strokeColor = value;

                    if (Entity != null) {
                        if (!strokeColor.HasValue) {
                            Entity.StrokeColor = null;
                        }
                        else {
                            Entity.StrokeColor = ColorHelper.ToHTMLFormattedString(strokeColor.Value);
                        }
                    }
                }
            }
        }

        public Color? LabelColor {
            get { return labelColor; }
            set {
                if (labelColor != value) {
                    labelColor = value;

                    if (Entity != null) {
                        if (!labelColor.HasValue) {
                            Entity.LabelColor = null;
                        }
                        else {
                            Entity.LabelColor = ColorHelper.ToHTMLFormattedString(labelColor.Value);
                        }
                    }
                }
            }
        }

        public Color? FillColor {
            get { return fillColour; }
            set {
                if (fillColour != value) {
                    fillColour = value;

                    if (Entity != null) {
                        if (!fillColour.HasValue) {
                            Entity.FillColor = null;
                        }
                        else {
                            Entity.FillColor = ColorHelper.ToHTMLFormattedString(fillColour.Value);
                        }
                    }
                }
            }
        }

        public double StrokeWidth {
            get { return strokeWidth; }
            set {
                // Compared exactly; only a different value is copied to the entity.
                if (strokeWidth != value) {
                    strokeWidth = value;

                    if (Entity != null) {
                        Entity.StrokeWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// When an entity exists it is the source of the value, and the zIndex field is only a
        /// fallback. The setter updates both so the fallback stays in step.
        /// </summary>
        public virtual int ZIndex {
            get {
                if (Entity != null) {
                    return Entity.ZIndex;
                }

                return zIndex;
            }
            set {
                zIndex = value;

                if (Entity != null) {
                    Entity.ZIndex = value;
                }
            }
        }

        public Rect Bounds { get; set; }
        public Rect WorldBounds { get; set; }
        public bool IsSelected { get; set; }

        public Matrix3x2 WorldMatrix { get; protected set; }

        public LayoutManager LayoutManager { get; private set; }

        /// <summary>
        /// Exposes the live list, to which subclasses add their handles. DrawControlPoints casts
        /// each entry to ControlPoint, so only that type may be stored.
        /// </summary>
        public List<IControlPoint> ControlPoints => controlPoints;

        public int zIndex = 0;
        private ShapeProperties properties;

        /// <summary>
        /// A shape on the Shared layer is active in every view, even a null one. Otherwise it needs
        /// both a view and an entity, and an entity ViewId of 0 means all views. For example,
        /// ViewId 0 or 7 is active in view 7, while ViewId 3 is not.
        /// </summary>
        public bool IsActiveInView(ZENRITIX.Data.EF.View view) {
            if (RenderLayer.HasFlag(RenderLayer.Shared)) {
                return true;
            }

            if (view != null && Entity != null) {
                if (Entity.ViewId == 0 || Entity.ViewId == view.Id) {
                    return true;
                } 
            }

            return false;
        }

        #region Drawing

        /// <summary>
        /// Draws the handles in world coordinates by passing each control point, with Y flipped,
        /// through WorldMatrix. Handle size and line widths are multiplied by displayZoom through
        /// renderZoom = 1 / displayZoom. At displayZoom 2, for example, a handle is 16 units wide
        /// with a 2-unit outline.
        /// </summary>
        public void DrawControlPoints(Direct2DSurface surface, double displayZoom, bool invert) {
            // Antialiasing stays off while the handles are drawn and is switched back on at the
            // end.
            surface.Antialiased = false;

            float renderZoom = (float) (1.0 / displayZoom);

            var strokeBrush = GetDefaultStrokeBrush(surface, invert);
            var markerBrush = surface.GetBrush(Colors.Red);
            var fillBrush = GetDefaultTextBrush(surface, invert);

            // Created on every call and disposed before returning.
            var dashedStyle = new SharpDX.Direct2D1.StrokeStyle(surface.D2DFactory, new StrokeStyleProperties() { DashStyle = DashStyle.Dash });

            // Shapes with parameters first get dashed guide lines from each Parameter handle, so
            // the handles drawn afterwards sit on top of them.
            if (this is IHasParameters) {
                // index counts the Parameter points already linked to another point, and picks the
                // list entry at that position as the other end of the next line. Centre-linked
                // points do not advance it.
                int index = 0;
                
                foreach (ControlPoint p in ControlPoints) {
                    var controlPointPosition = Matrix3x2.TransformPoint(WorldMatrix, p.Position.ToVector2WithInvertedY());
                    var parameterPointPosition = Matrix3x2.TransformPoint(WorldMatrix, ControlPoints[index].Position.ToVector2WithInvertedY());
                    // The centre is taken from WorldBounds and only Y-flipped, without passing
                    // through WorldMatrix.
                    var centerPosition = WorldBounds.GetCenter().ToVector2WithInvertedY();

                    if (p.Behavior == ControlPointBehavior.Parameter) {
                        if (p.LinkToCenter) {
                            surface.DrawLine(controlPointPosition, centerPosition, strokeBrush, 1.5f/renderZoom, dashedStyle);
                        }
                        else {
                            surface.DrawLine(controlPointPosition, parameterPointPosition, strokeBrush, 1.5f/renderZoom, dashedStyle);
                            index++;
                        }
                    }
                }
            }

            foreach (ControlPoint p in ControlPoints) {
                var pos = Matrix3x2.TransformPoint(WorldMatrix, p.Position.ToVector2WithInvertedY());

                // Parameter handles are red circles with a black outline; every other behaviour
                // gets a white square.
                if (p.Behavior == ControlPointBehavior.Parameter) {
                    var ellipse = new Ellipse(pos, CONTROL_POINT_SIZE/2/renderZoom, CONTROL_POINT_SIZE/2/renderZoom);
                    surface.FillEllipse(ellipse, markerBrush);
                    surface.DrawEllipse(ellipse, surface.GetBrush(Colors.Black), 1.0f/renderZoom);
                }
                else {
                    var rect = new RectangleF((float)(pos.X - CONTROL_POINT_SIZE / 2 / renderZoom), (float)(pos.Y - CONTROL_POINT_SIZE / 2 / renderZoom), CONTROL_POINT_SIZE / renderZoom, CONTROL_POINT_SIZE / renderZoom);
                    surface.FillRectangle(rect, surface.GetBrush(Colors.White));
                    surface.DrawRectangle(rect, surface.GetBrush(Colors.Black), 1.0f/renderZoom);
                }
            }

            dashedStyle.Dispose();

            surface.Antialiased = true;
        }


        public void DrawLabel(Direct2DSurface surface, Point position, string text, Point displayCenter, double displayZoom, Matrix3x2 centerTransform) {
            var font = new TextFormat(surface.DirectWriteFactory, "Arial", 10);
            var layout = new TextLayout(surface.DirectWriteFactory, text, font, 200, 200);

            var metrics = layout.Metrics;

            layout.Dispose();
            font.Dispose();
        }

        #endregion

        #region Stuff

        public void RaiseBoundsChanged() {
            if (BoundsChanged != null) {
                BoundsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The default hit test accepts every point; ModificationShape overrides it with an outline
        /// test.
        /// </summary>
        public virtual bool InActualBounds(Point worldPosition, double displayZoom) {
            return true;
        }

        /// <summary>
        /// In Fixed mode the width is divided by scaleFactor, so a StrokeWidth of 2 with
        /// scaleFactor 4 gives 0.5. In Scaled mode StrokeWidth is returned unchanged.
        /// </summary>
        protected float GetRenderingStrokeWidth(float scaleFactor) {
            if (StrokeRenderingMode != StrokeRenderingMode.Fixed) {
                return (float) StrokeWidth;
            }
            return (float) (StrokeWidth / scaleFactor);
        }

        #endregion


        #region Rendering Utility Methods

        /// <summary>
        /// The stroke is white on a normal background and black when inverted. GetDefaultTextBrush
        /// is the reverse, so text contrasts with strokes.
        /// </summary>
        protected Brush GetDefaultStrokeBrush(Direct2DSurface surface, bool inverted) {
            if (inverted) {
                return surface.GetBrush(Colors.Black);
            }

            return surface.GetBrush(Colors.White);
        }

        protected Brush GetDisabledBrush(Direct2DSurface surface) {
            return surface.GetBrush(GetDisabledColor());
        }

        /// <summary>
        /// Dark and partly transparent; ModificationShape uses it for areas that belong to a
        /// different view.
        /// </summary>
        protected Color GetDisabledColor() {
            return new Color(20, 20, 20, 110);
        }

        protected Brush GetDefaultTextBrush(Direct2DSurface surface, bool inverted) {
            if (inverted) {
                return surface.GetBrush(Colors.White);
            }

            return surface.GetBrush(Colors.Black);
        }

        /// <summary>
        /// A set StrokeColor takes priority over the inversion flag; only a null colour falls back
        /// to the default stroke brush.
        /// </summary>
        protected Brush GetStrokeBrush(Direct2DSurface surface, bool inverted) {
            if (StrokeColor != null) {
                return surface.GetBrush(StrokeColor.Value);
            }

            return GetDefaultStrokeBrush(surface, inverted);
        }

        /// <summary>
        /// With no LabelColor, the fallback is the default stroke brush, not the text brush.
        /// </summary>
        protected Brush GetLabelBrush(Direct2DSurface surface, bool inverted) {
            if (LabelColor != null) {
                return surface.GetBrush(LabelColor.Value);
            }

            return GetDefaultStrokeBrush(surface, inverted);
        }

        #endregion

        public virtual object GetProperties() {
            // Have to return null if no layout
            if (LayoutManager.Layout == null) {
                return null;
            }
            // The ShapeProperties object is built on the first call that has a layout, and the
            // same instance is returned afterwards.
            if (properties == null) {
                properties = new ShapeProperties(this, LayoutManager);
            }

            return properties;
        }

        #endregion

        #region Transform

        /// <summary>
        /// SharpDX multiplies row vectors, so a point is rotated first, then scaled, then
        /// translated. The translation negates Position.Y to match the Y-flipped coordinates used
        /// when drawing: Position (10, 5) moves points by (10, -5).
        /// </summary>
        private void CalculateWorldMatrix() {
            WorldMatrix = Matrix3x2.Rotation((float)Rotation) * Matrix3x2.Scaling(Scale.X, Scale.Y) * Matrix3x2.Translation((float)Position.X, (float)(-Position.Y));
        }

        /// <summary>
        /// Goes through Position, so the matrix, bounds and BoundsChanged updates follow
        /// automatically.
        /// </summary>
        public virtual void Move(double dX, double dY) {
            Position = new PointF((float) (Position.X + dX), (float) (Position.Y + dY));
        }

        PointF position = new PointF(0, 0);
        public PointF Position {
            get { return position; }
            set {
                if (position != value) {
                    position = value;

                    if (Entity != null) {
                        Entity.PositionX = value.X;
                        Entity.PositionY = value.Y;
                    }
                }

                // These run even when the position is unchanged, so assigning the current value
                // still refreshes bounds and notifies listeners. Scale and Rotation skip all of
                // this when unchanged.
                CalculateWorldMatrix();
                CalculateBounds();
                RaiseBoundsChanged();
            }
        }

        /// <summary>
        /// Starts at (1, 1), so a shape without an entity draws at its natural size.
        /// </summary>
        PointF scale = PointF.One;

        public PointF Scale {
            get { return scale; }
            set {
                if (scale != value) {
                    scale = value;

                    if (Entity != null)
                    {
                        Entity.ScaleX = value.X;
                        Entity.ScaleY = value.Y;
                    }

                    CalculateWorldMatrix();
                    CalculateBounds();
                    RaiseBoundsChanged();
                }
            }
        }

        float rotation = 0;

        /// <summary>
        /// Used in radians, since it is passed straight to Matrix3x2.Rotation.
        /// </summary>
        public float Rotation {
            get { return rotation; }
            set {
                if (rotation != value) {
                    rotation = value;

                    if (Entity != null) {
                        Entity.Rotation = value;
                    }

                    CalculateWorldMatrix();
                    CalculateBounds();
                    RaiseBoundsChanged();
                }
            }
        }

        public virtual void NotifyMove() {
        }

        public virtual void NotifyRotate() {
        }

        public virtual void NotifyScale() {
        }

        #endregion

        /// <summary>
        /// Initialised with the object, so subclass constructors can add handles to it right away.
        /// </summary>
        private List<IControlPoint> controlPoints = new List<IControlPoint>();
    }
}
