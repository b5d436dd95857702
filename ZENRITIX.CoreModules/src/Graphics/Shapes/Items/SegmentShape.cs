/*
 * Outline shape for one scan's ScanLayoutInfo on the layout. The shape and the layout info hold
 * references to each other through LinkedShape. Build turns the layout bounds into a four-segment
 * rectangle shifted by half its size, and the constructor places it using the layout position with
 * Y inverted and the layout rotation. Control points depend on the source type. Image scans get
 * corner handles whose setters resize the scan, raise bounds changes and rebuild. Other scans get
 * clipping handles whose setters clamp to half the scan size and write the truncated value back to
 * the layout info. Draw fills the background layer, then on the image layer draws a red or orange
 * outline with a label for scans that are missing or pending, or a plain outline with a reference
 * triangle otherwise.
 */
using System;
using ZENRITIX.Data.EF;
using Milabex.Graphics.Direct2D;
using Milabex.Core;
using System.Windows;
using ZENRITIX.Data.Model;
using SharpDX;
using ZENRITIX.Data;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using ZENRITIX.Framework.Lib;
using static ZENRITIX.CoreModules.Graphics.Shapes.PathGeometryShape;
using SharpDX.Direct2D1;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes.Items
{
    /// <summary>
    /// Shape that outlines a scan on the layout.
    /// </summary>
    public class SegmentShape : PathGeometryShape, IHasParameters
    {
        /// <summary>
        /// Base size of the C-scan reference triangle. It is divided by the scale factor passed to
        /// DrawSegmentReference.
        /// </summary>
        private const float REFERENCE_TRIANGLE_SIZE = 4;
        /// <summary>
        /// The scan layout info.
        /// </summary>
        public ScanLayoutInfo ScanLayoutInfo { get; private set; }

        /// <summary>
        /// The device tag.
        /// </summary>
        private string deviceTag;

        /// <summary>
        /// When true, the scan is outlined as pending.
        /// </summary>
        public bool DrawLocked { get; set; }

        /// <summary>
        /// Creates a new scan object.
        /// </summary>
        /// <param name="deviceTag">Device tag.</param>
        /// <param name="scanLayoutInfo">Layout info.</param>
        /// <param name="layoutManager">Layout manager.</param>
        public SegmentShape(string deviceTag, ScanLayoutInfo scanLayoutInfo, LayoutManager layoutManager) : base(layoutManager)
        {
            // Kept only for the label text shown on missing or pending outlines.
            this.deviceTag = deviceTag;
            ScanLayoutInfo = scanLayoutInfo;
            ObjectType = ObjectType.Scan;
            RenderLayer = RenderLayer.Background;
            // Back-link so that code holding only the layout info can reach this shape.
            ScanLayoutInfo.LinkedShape = this;
            this.StrokeWidth = 0.0;
            // Build needs ScanLayoutInfo set, and it runs before the clipping setup, which reads
            // the same ScaleX and ScaleY.
            this.Build();

            // The layout stores Y growing the other way from the drawing surface, so it is
            // inverted here.
            Position = ScanLayoutInfo.Position.ToVector2WithInvertedY();
            Rotation = (float)ScanLayoutInfo.Rotation;
            InitializeClipping();
        }

        private void InitializeClipping()
        {
            // Both X limits at zero is treated as unset and defaults to the full width. For
            // example, ScaleX 101 gives -50 and 50, since the int cast truncates toward zero.
            if (ScanLayoutInfo.RenderStartX == 0 && ScanLayoutInfo.RenderEndX == 0)
            {
                ScanLayoutInfo.RenderStartX = (int)(-ScanLayoutInfo.ScaleX / 2.0);
                ScanLayoutInfo.RenderEndX = (int)(ScanLayoutInfo.ScaleX / 2.0);
            }
            // The end backing field is seeded first because the RenderStartX setter clamps against
            // RenderEndX. With a stale end of 0, a start of 10 would become 0. The end setter then
            // runs normally against the new start.
            renderEndX = new Point(ScanLayoutInfo.RenderEndX, 0);
            RenderStartX = new Point(ScanLayoutInfo.RenderStartX, 0);
            RenderEndX = new Point(ScanLayoutInfo.RenderEndX, 0);

            // Same defaulting for Y. For example, ScaleY 20 gives -10 and 10.
            if (ScanLayoutInfo.RenderStartY == 0 && ScanLayoutInfo.RenderEndY == 0)
            {
                ScanLayoutInfo.RenderStartY = (int)(-ScanLayoutInfo.ScaleY / 2.0);
                ScanLayoutInfo.RenderEndY = (int)(ScanLayoutInfo.ScaleY / 2.0);
            }
            // Seeded before the start setter for the same reason as renderEndX.
            renderEndY = new Point(0, ScanLayoutInfo.RenderEndY);
            RenderStartY = new Point(0, ScanLayoutInfo.RenderStartY);
            RenderEndY = new Point(0, ScanLayoutInfo.RenderEndY);
        }

        /// <summary>
        /// Overrides to create control points based on the scan source type
        /// </summary>
        protected override void CreateControlPoints()
        {
            // Image scans are resized by their corners, while other sources are clipped by moving
            // their render limits.
            if (ScanLayoutInfo.SourceType == Scan.ImageSource)
            {
                ControlPoints.Clear();
                // Each control point reads and writes through the lambda's property, so dragging a
                // handle runs that property's setter.
                ControlPoints.Add(new ControlPoint(this, () => TopLeft));
                ControlPoints.Add(new ControlPoint(this, () => TopRight));
                ControlPoints.Add(new ControlPoint(this, () => BottomLeft));
                ControlPoints.Add(new ControlPoint(this, () => BottomRight));
            } else
            {
                ControlPoints.Clear();
                ControlPoints.Add(new ControlPoint(this, () => RenderStartX, ControlPointBehavior.Horizontal));
                ControlPoints.Add(new ControlPoint(this, () => RenderEndX, ControlPointBehavior.Horizontal));
                ControlPoints.Add(new ControlPoint(this, () => RenderStartY, ControlPointBehavior.Horizontal));
                ControlPoints.Add(new ControlPoint(this, () => RenderEndY, ControlPointBehavior.Horizontal));
            }
        }
        
        /// <summary>
        /// Updates the scan size based on the current controlpoint positions
        /// </summary>
        private void UpdateScanSize()
        {
            // The absolute difference allows corners to be dragged past each other. For example,
            // corners at (-5,-3) and (5,3) give ScaleX 10 and ScaleY 6.
            ScanLayoutInfo.ScaleX = System.Math.Abs(topLeft.X - bottomRight.X);
            if (ScanLayoutInfo.ScaleX <= 0)
            {
                // A zero width is raised to 1, so the scan never collapses.
                ScanLayoutInfo.ScaleX = 1;
            }
            ScanLayoutInfo.ScaleY = System.Math.Abs(topLeft.Y - bottomRight.Y);
            if (ScanLayoutInfo.ScaleY <= 0)
            {
                ScanLayoutInfo.ScaleY = 1;
            }
            // The bounds are recalculated before listeners are notified, and the callers' Build
            // that follows reads these new bounds.
            ScanLayoutInfo.RecalculateBounds();
            ScanLayoutInfo.RaiseBoundsChanged();
        }

        /// <summary>
        /// Backing value in layout units relative to the scan centre. Stored as a double, while the
        /// layout info receives it truncated to int.
        /// </summary>
        private Point renderStartY;

        /// <summary>
        /// Gets or sets the render start y.
        /// </summary>
        /// <value>The render start y.</value>
        public Point RenderStartY
        {
            get
            {
                return this.renderStartY;
            }
            set
            {        
                // Clamped first to the scan's half-height, then kept at or below the end. For
                // example, with ScaleY 20 and RenderEndY.Y 5, -15 becomes -10 and 8 becomes 5.
                var yValue = value.Y;
                if (yValue < -ScanLayoutInfo.ScaleY / 2.0)
                {
                    yValue = -ScanLayoutInfo.ScaleY / 2.0;
                }
                if (yValue > ScanLayoutInfo.ScaleY / 2.0)
                {
                    yValue = ScanLayoutInfo.ScaleY / 2.0;
                }

                // don't allow start to pass end
                if (yValue > RenderEndY.Y)
                {
                    yValue = RenderEndY.Y;
                }

                this.renderStartY = new Point(0, yValue);
                // The int cast truncates, so a dragged 2.7 is stored in the layout info as 2,
                // while the property keeps 2.7.
                ScanLayoutInfo.RenderStartY = (int)yValue;
            }
        }

        private Point renderEndY;

        /// <summary>
        /// Gets or sets the render end y.
        /// </summary>
        /// <value>The render end y.</value>
        public Point RenderEndY
        {
            get
            {
                return renderEndY;
            }
            set
            {
                // Mirror of RenderStartY, kept at or above the start. For example, with ScaleY 20
                // and a start of -4, a value of -7 becomes -4.
                var yValue = value.Y;
                if (yValue < -ScanLayoutInfo.ScaleY / 2.0)
                {
                    yValue = -ScanLayoutInfo.ScaleY / 2.0;
                }
                if (yValue > ScanLayoutInfo.ScaleY / 2.0)
                {
                    yValue = ScanLayoutInfo.ScaleY / 2.0;
                }
                // don't allow end to pass start
                if (yValue < RenderStartY.Y)
                {
                    yValue = RenderStartY.Y;
                }

                renderEndY = new Point(0, yValue);
                ScanLayoutInfo.RenderEndY = (int)yValue;
            }
        }

        private Point renderStartX;

        /// <summary>
        /// Gets or sets the render start x.
        /// </summary>
        /// <value>The render start x.</value>
        public Point RenderStartX
        {
            get
            {
                return this.renderStartX;
            }
            set
            {
                // Clamped to half of ScaleX, then kept at or below RenderEndX. For example, with
                // ScaleX 100 and an end of 30, 70 becomes 50 and then 30.
                var xValue = value.X;
                if (xValue < -ScanLayoutInfo.ScaleX / 2.0)
                {
                    xValue = -ScanLayoutInfo.ScaleX / 2.0;
                }
                if (xValue > ScanLayoutInfo.ScaleX / 2.0)
                {
                    xValue = ScanLayoutInfo.ScaleX / 2.0;
                }
                // don't allow start to pass end
                if (xValue > RenderEndX.X)
                {
                    xValue = RenderEndX.X;
                }
                renderStartX = new Point(xValue, 0);
                ScanLayoutInfo.RenderStartX = (int)xValue;
            }
        }

        private Point renderEndX;

        /// <summary>
        /// Gets or sets the render end X
        /// </summary>
        /// <value>The render end x.</value>
        public Point RenderEndX
        {
            get
            {
                return this.renderEndX;
            }
            set
            {
                // Clamped to half of ScaleX, then kept at or above RenderStartX. The truncated
                // value is written back to the layout info.
                var xValue = value.X;
                if (xValue < -ScanLayoutInfo.ScaleX / 2.0)
                {
                    xValue = -ScanLayoutInfo.ScaleX / 2.0;
                }
                if (xValue > ScanLayoutInfo.ScaleX / 2.0)
                {
                    xValue = ScanLayoutInfo.ScaleX / 2.0;
                }
                // don't allow end to pass start
                if (xValue < RenderStartX.X)
                {
                    xValue = RenderStartX.X;
                }
                renderEndX = new Point(xValue, 0);
                ScanLayoutInfo.RenderEndX = (int)xValue;
            }
        }

        private Point topLeft;

        /// <summary>
        /// Gets or sets the top left position.
        /// </summary>
        /// <value>The top left.</value>
        public Point TopLeft
        {
            get
            {
                return topLeft;
            }
            set
            {
                // The raw dragged corner only lives until Build, which resets topLeft and
                // bottomRight from the recalculated bounds.
                topLeft = value;
                UpdateScanSize();
                Build();
            }
        }

        /// <summary>
        /// Gets or sets the top right position.
        /// </summary>
        /// <value>The top right.</value>
        public Point TopRight {
            get {
                // Computed from the two stored corners, with no backing field of its own.
                return new Point(BottomRight.X, TopLeft.Y);
            }
            set {
                // Setting this corner moves the top edge and the right edge by updating the two
                // stored corners.
                topLeft = new Point(TopLeft.X, value.Y);
                bottomRight = new Point(value.X, BottomRight.Y);
                UpdateScanSize();
                Build();
            }
        }

        /// <summary>
        /// Gets or sets the bottom left position.
        /// </summary>
        /// <value>The bottom left.</value>
        public Point BottomLeft
        {
            get
            {
                return new Point(TopLeft.X, BottomRight.Y);
            }
            set
            {
                // Setting this corner moves the left edge and the bottom edge.
                topLeft = new Point(value.X, TopLeft.Y);
                bottomRight = new Point(BottomRight.X, value.Y);
                UpdateScanSize();
                Build();
            }
        }

        private Point bottomRight;

        /// <summary>
        /// Gets or sets the bottom right position.
        /// </summary>
        /// <value>The bottom right.</value>
        public Point BottomRight
        {
            get
            {
                return bottomRight;
            }
            set
            {
                // Same resize-and-rebuild sequence as TopLeft.
                bottomRight = value;
                UpdateScanSize();
                Build();
            }
        }


        /// <summary>
        /// Builds the shape based on the scan layout info.
        /// </summary>
        public override void Build()
        {
            // The path is rebuilt from scratch on every call.
            PathSegments.Clear();

            // Build standard scan rect
            Rect worldBounds = ScanLayoutInfo.Bounds;

            Point bl = worldBounds.BottomLeft;
            // Each corner is shifted by half the bounds size, so bounds at the origin give a
            // rectangle centred on it. Placement comes from Position and Rotation.
            bl.Offset(-worldBounds.Width / 2, -worldBounds.Height / 2);
            Point tl = worldBounds.TopLeft;
            tl.Offset(-worldBounds.Width / 2, -worldBounds.Height / 2);
            Point br = worldBounds.BottomRight;
            br.Offset(-worldBounds.Width / 2, -worldBounds.Height / 2);
            Point tr = worldBounds.TopRight;
            tr.Offset(-worldBounds.Width / 2, -worldBounds.Height / 2);

            // Segment order matters to Draw: segment 0 starts at bottom-left, where the reference
            // triangle goes, and segment 1 starts at top-left, where the label goes.
            PathSegments.Add(new LinePathSegment(bl, tl));
            PathSegments.Add(new LinePathSegment(tl, tr));
            PathSegments.Add(new LinePathSegment(tr, br));
            PathSegments.Add(new LinePathSegment(br, bl));

            // The corner handles are resynchronised with the rebuilt rectangle.
            topLeft = tl;
            bottomRight = br;
            base.Build();
        }

        bool LayerInCurrentView(string gateName)
        {
            // True when any layer of the renderer's active view has this gate name.
            foreach (var l in LayoutManager.Renderer.ActiveView.ViewLayers)
            {
                if (l.GateName == gateName)
                {
                    return true;
                }
            }
            return false;
        }
        bool IsMissing(ScanLayoutInfo scanLayoutInfo)
        {
            // A scan counts as missing when it has no texture or its data is flagged missing, or
            // when it is an image-source scan whose active view has no "Image" layer.
            if (scanLayoutInfo.Texture == null || scanLayoutInfo.DataMissing)
            {
                return true;
            }
            if (scanLayoutInfo.SourceType == "IMAGE" && !LayerInCurrentView("Image"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Draws the shape using the specified surface.
        /// </summary>
        /// <param name="surface">Surface.</param>
        /// <param name="displayZoom">Display zoom.</param>
        public override void Draw(Direct2DSurface surface, double displayZoom, SharpDX.Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            // Shared fill and stroke fields are reassigned before every base draw, because one
            // shape draws differently on each layer.
            if (!LayoutManager.Settings.HideScanBackgrounds)
            {
                if (renderLayer.HasFlag(RenderLayer.Back))
                {
                    FillColor = LayoutManager.Settings.ScanBackgroundColor;
                    StrokeWidth = 0f;
                    base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);
                }
            }

            if (renderLayer.HasFlag(RenderLayer.Image))
            {
                FillColor = null;
                StrokeWidth = 1f;
                // A locked texture, or hidden missing outlines, skips the warning outline and goes
                // straight to the normal outline.
                if (!ScanLayoutInfo.LockTexture && !LayoutManager.Settings.HideMissingOutlines)
                {
                    // The warning applies when data is missing, the view is empty, a different
                    // layer is pending than the one loaded, or the shape is drawn locked.
                    if (IsMissing(ScanLayoutInfo) || LayoutManager.Renderer.IsEmptyView() || ScanLayoutInfo.PendingLayer != ScanLayoutInfo.TextureLayer || DrawLocked)
                    {
                        StrokeColor = Color.Red;
                        // Orange marks a scan that is waiting on a different layer with data
                        // present, or is locked. Red is left for missing data or other cases.
                        if ((ScanLayoutInfo.PendingLayer != ScanLayoutInfo.TextureLayer && !ScanLayoutInfo.DataMissing) || DrawLocked)
                        {
                            StrokeColor = Color.Orange;
                        }

                        // Equivalent to "not reprocessing, or ShowOtherScansWhenReprocessing is
                        // off"; only reprocessing with that setting on leaves the warning
                        // unfilled.
                        if (!LayoutManager.IsReprocessing || (LayoutManager.IsReprocessing && !LayoutManager.Settings.ShowOtherScansWhenReprocessing))
                        {
                            FillColor = new Color(255, 0, 0, 128);
                        }

                        base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);

                        if (!LayoutManager.Settings.HideLabels)
                        {
                            // The transforms are pushed in the same order as the shape's own
                            // drawing and popped in reverse, so the label lands in the shape's
                            // local space.
                            surface.PushTransform(globalTransform);
                            surface.PushTransform(WorldMatrix);
                            RectangleF labelBounds = new RectangleF(0, 0, (float)ScanLayoutInfo.ScaleX, (float)ScanLayoutInfo.ScaleY);
                            var label = string.Format("{0} - {1}", deviceTag, ScanLayoutInfo.ScanName);
                            // The label is anchored at the top-left corner and sized to the scan.
                            // Its scale of 1/displayZoom is, for example, 0.5 at zoom 2.
                            surface.DrawLabel(PathSegments[1].Start.ToVector2(), deviceTag, label, GetDefaultStrokeBrush(surface, inverted), surface.GetBrush(StrokeColor.Value), (float)(1 / displayZoom), labelBounds, LabelHideMode.MissingData, allowOverflow: false);
                            surface.PopTransform();
                            surface.PopTransform();
                        }
                        // Returning here keeps the normal outline from drawing over the warning.
                        return;
                    }
                }
                if (ScanLayoutInfo.Texture != null && !LayoutManager.Settings.HideScanOutlines)
                {
                    // The outline colour contrasts with the background: black when the display is
                    // inverted, white otherwise.
                    StrokeColor = inverted ? SharpDX.Color.Black : SharpDX.Color.White;
                    base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);

                    // Only C-scan sources get the reference triangle, and it is placed at the
                    // bottom-left corner.
                    if (!LayoutManager.Settings.HideScanReferenceIndicators && ScanLayoutInfo.SourceType == Scan.CScanSource)
                    {
                        var strokeBrush = GetDefaultStrokeBrush(surface, inverted);
                        var fillBrush = GetDefaultStrokeBrush(surface, !inverted);

                        surface.PushTransform(globalTransform);
                        surface.PushTransform(WorldMatrix);
                        DrawSegmentReference(surface, PathSegments[0].Start.ToVector2(), (float)(1 / displayZoom), strokeBrush);
                        surface.PopTransform();
                        surface.PopTransform();
                    }
                }
            }
        }

        private void DrawSegmentReference(Direct2DSurface surface, SharpDX.Vector2 blCorner, float scaleFactor, SharpDX.Direct2D1.Brush fillBrush)
        {
            // A new geometry is built on each call. The figure is closed, so the three points form
            // a filled triangle.
            var referenceTrianglePath = new SharpDX.Direct2D1.PathGeometry(surface.D2DFactory);
            var sink = referenceTrianglePath.Open();
            sink.BeginFigure(blCorner, SharpDX.Direct2D1.FigureBegin.Filled);
            // The points are the corner, (4/s, -8/s) and (8/s, 0), with s the scale factor. For
            // example, zoom 2 gives s = 0.5 and a triangle 16 wide and 16 high.
            sink.AddLines(new SharpDX.Mathematics.Interop.RawVector2[] { blCorner + new SharpDX.Vector2(REFERENCE_TRIANGLE_SIZE / scaleFactor, -REFERENCE_TRIANGLE_SIZE * 2 / scaleFactor), blCorner + new SharpDX.Vector2(REFERENCE_TRIANGLE_SIZE * 2 / scaleFactor, 0) });
            sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Closed);
            sink.Close();
            surface.FillGeometry(referenceTrianglePath, fillBrush);
        }

        /// <summary>
        /// Scans cannot be scaled.
        /// </summary>
        /// <returns>Always <c>false</c>.</returns>
        public override bool AllowScale()
        {
            // Returning false keeps scaling off for scans.
            return false;
        }

        /// <summary>
        /// Not used, override
        /// </summary>
        /// <returns><c>true</c>, if actual bounds was in, <c>false</c> otherwise.</returns>
        /// <param name="worldPosition">World position.</param>
        /// <param name="displayZoom">Display zoom.</param>
        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            // Always false, so a point test through this override never reports a hit.
            return false;
        }
    }
}
