/*
 * Represents a rectangular measurement area laid over the rendered data. The corners live in the
 * Area entity with Y stored negated. Every position, size and move setter writes the entity and
 * then recalculates bounds, which raises BoundsChanged. CalculateStatistics asks the renderer for
 * the data under WorldBounds. It writes the minimum, maximum and average back to the entity, along
 * with the grid positions of the extreme values. Drawing, hit testing and the four corner control
 * points all read through the same corner properties.
 */
using ZENRITIX.Core;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.ViewModels.Area3DViewer;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework.Services;
using SharpDX;
using SharpDX.Direct2D1;
using Milabex;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.Maths;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Area = ZENRITIX.Data.EF.Area;
using Geometry = Milabex.Maths.Geometry;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class AreaShape : BaseShape, IHasAttachments, ISelectable, IGroupable, IHasContent
    {
        private SemaphoreSlim contentSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Indexes into AreaMeasurements of every value equal to the current minimum or maximum.
        /// CalculateStatistics refills them and turns them into MinimumPositions and
        /// MaximumPositions.
        /// </summary>
        private List<int> minIndexes = new List<int>();
        private List<int> maxIndexes = new List<int>();

        public Area Area { get; private set; }

        public List<Point> MinimumPositions = new List<Point>();

        public List<Point> MaximumPositions = new List<Point>();

        /// <summary>
        /// Raw values from the last CalculateStatistics call, or null when the renderer returned
        /// nothing.
        /// </summary>
        public float[] AreaMeasurements;

        public AreaShape(Area area, LayoutManager layoutManager) : base(layoutManager)
        {
            Area = area;
            Entity = area;
            ObjectType = ZENRITIX.Data.Model.ObjectType.Area;
            RenderLayer = RenderLayer.AlwaysTop;

            // Each control point reads its position through a lambda, so it always follows the
            // current corner values.
            ControlPoints.Add(new ControlPoint(this, () => TopLeft));
            ControlPoints.Add(new ControlPoint(this, () => TopRight));
            ControlPoints.Add(new ControlPoint(this, () => BottomLeft));
            ControlPoints.Add(new ControlPoint(this, () => BottomRight));
            Scale = Vector2.One;

        }

        public AreaShape Clone()
        {
            // MemberwiseClone is shallow, so the entity and the four lists are replaced with
            // copies to keep edits on the copy away from the original. AreaMeasurements and the
            // view models stay shared.
            AreaShape copy = (AreaShape)MemberwiseClone();
            copy.Area = copy.Area.Clone();
            copy.minIndexes = new List<int>(minIndexes);
            copy.maxIndexes = new List<int>(maxIndexes);
            copy.MinimumPositions = new List<Point>(MinimumPositions);
            copy.MaximumPositions = new List<Point>(MaximumPositions);
            return copy;
        }

        #region Size

        public const double MINIMUM_AREA_SIZE = 10;
        public const double MAXIMUM_AREA_SIZE = 4000;

        /// <summary>
        /// Clamps both sides to 10..4000. Only the far edge moves, because Width and Height set
        /// EndX and EndY. A width of 5000 keeps StartX and sets EndX to StartX + 4000. Each clamp
        /// that fires also recalculates bounds.
        /// </summary>
        private void ConstrainSize()
        {
            if (Width > MAXIMUM_AREA_SIZE) Width = MAXIMUM_AREA_SIZE;
            if (Height > MAXIMUM_AREA_SIZE) Height = MAXIMUM_AREA_SIZE;
            if (Width < MINIMUM_AREA_SIZE) Width = MINIMUM_AREA_SIZE;
            if (Height < MINIMUM_AREA_SIZE) Height = MINIMUM_AREA_SIZE;
        }
        #endregion

        #region Positions

        public Point TopLeft
        {
            // Shape Y is the negated entity Y, so StartY 20 gives a top-left Y of -20. Every
            // getter and setter here applies the same flip.
            get { return new Point(Area.StartX, -Area.StartY); }
            set
            {
                Area.StartX = value.X;
                Area.StartY = -value.Y;
                // ConstrainSize runs before CalculateBounds so the bounds reflect the clamped
                // size.
                ConstrainSize();
                CalculateBounds();
            }
        }
        public Point TopRight
        {
            get { return new Point(Area.EndX, -Area.StartY); }
            set
            {
                Area.EndX = value.X;
                Area.StartY = -value.Y;
                ConstrainSize();
                CalculateBounds();
            }
        }
        public Point BottomLeft
        {
            get { return new Point(Area.StartX, -Area.EndY); }
            set
            {
                Area.StartX = value.X;
                Area.EndY = -value.Y;
                ConstrainSize();
                CalculateBounds();
            }
        }
        public Point BottomRight
        {
            get { return new Point(Area.EndX, -Area.EndY); }
            set
            {
                Area.EndX = value.X;
                Area.EndY = -value.Y;
                ConstrainSize();
                CalculateBounds();
            }
        }

        public double X
        {
            get { return Area.StartX; }
            set
            {
                // Skipping equal values avoids clamping and raising BoundsChanged when nothing
                // moved.
                if (Area.StartX != value)
                {
                    Area.StartX = value;
                    ConstrainSize();
                    CalculateBounds();
                }
            }
        }

        public double Y
        {
            get { return -Area.StartY; }
            set
            {
                if (-Area.StartY != value)
                {
                    Area.StartY = -value;
                    ConstrainSize();
                    CalculateBounds();
                }
            }
        }

        public double Width
        {
            get
            {
                // Positive only while EndX is past StartX. ConstrainSize lifts anything under 10,
                // including negative widths.
                return Area.EndX - Area.StartX;
            }
            set
            {
                // Keeps StartX and moves the right edge without clamping. Limits apply only
                // through ConstrainSize.
                Area.EndX = Area.StartX + value;
                CalculateBounds();
            }
        }

        public double Height
        {
            get
            {
                return Area.EndY - Area.StartY;
            }
            set
            {
                Area.EndY = Area.StartY + value;
                CalculateBounds();
            }
        }

        #endregion
        #region Actual Bounds. Drawing

        private const int DISTANCE_FUDGE = 5;

        public override void CalculateBounds()
        {
            // Building a Rect from two points normalizes the corners, so the bounds come out right
            // even though the Y flip can place BottomRight above TopLeft.
            WorldBounds = new Rect(TopLeft, BottomRight);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }

        private const double BOUNDS_CHECK_SIZE = 5;

        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            // The tolerance grows with displayZoom, so at zoom 2 a point within 10 world units of
            // an edge counts.
            double fudge = BOUNDS_CHECK_SIZE * displayZoom;
            // The grown rectangle is a cheap pre-check, and only points near it pay for the four
            // edge distances.
            if (WorldBounds.Grow(fudge).Contains(worldPosition))
            {
                double topDist = Geometry.LineToPointDistance(TopLeft, TopRight, worldPosition);
                double bottomDist = Geometry.LineToPointDistance(BottomLeft, BottomRight, worldPosition);
                double leftDist = Geometry.LineToPointDistance(TopLeft, BottomLeft, worldPosition);
                double rightDist = Geometry.LineToPointDistance(TopRight, BottomRight, worldPosition);
                // Only the outline is selectable, so a click well inside the rectangle returns
                // false.
                if (topDist < fudge || bottomDist < fudge || leftDist < fudge || rightDist < fudge) return true;
            }
            return false;
        }

        private const double LABEL_UNIT_THRESHOLD = 0.1;
        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);
            float inverseZoom = (float)(1 / displayZoom);
            float strokeWidth = 2 / inverseZoom;
            Brush strokeBrush = GetDefaultStrokeBrush(surface, inverted);
            Brush labelBrush = GetLabelBrush(surface, inverted);
            Brush textBrush = GetDefaultTextBrush(surface, inverted);
            // An area tied to another view (a non-zero ViewId that differs from the active view)
            // is drawn with the disabled brush and without labels.
            if (Area.ViewId != 0 && Area.ViewId != LayoutManager.Renderer.ActiveView.Id)
            {
                strokeBrush = GetDisabledBrush(surface);
            }
            // The outline and labels are drawn only on the Above pass. Other layers push and pop
            // the transform without drawing.
            if (renderLayer == RenderLayer.Above)
            {
                // The corners are converted with Y inverted back to surface coordinates.
                Vector2 topLeft = TopLeft.ToVector2WithInvertedY();
                Vector2 topRight = TopRight.ToVector2WithInvertedY();
                Vector2 bottomLeft = BottomLeft.ToVector2WithInvertedY();
                Vector2 bottomRight = BottomRight.ToVector2WithInvertedY();

                surface.DrawLine(topLeft, topRight, strokeBrush, strokeWidth);
                surface.DrawLine(topRight, bottomRight, strokeBrush, strokeWidth);
                surface.DrawLine(topLeft, bottomLeft, strokeBrush, strokeWidth);
                surface.DrawLine(bottomLeft, bottomRight, strokeBrush, strokeWidth);

                if (Area.ViewId == 0 || Area.ViewId == LayoutManager.Renderer.ActiveView.Id)
                {
                    if (!LayoutManager.Settings.HideLabels)
                    {
                        surface.DrawLabel(topLeft, Area.Name, "", textBrush, labelBrush, inverseZoom, WorldBounds.ToRectangleF(), LabelHideMode.Never);
                        string widthText = LayoutManager.MeasurementUnit.GetLabelText(Width, LABEL_UNIT_THRESHOLD);
                        string heightText = LayoutManager.MeasurementUnit.GetLabelText(Height, LABEL_UNIT_THRESHOLD);
                        // The width label sits at the midpoint of the bottom edge and the height
                        // label at the midpoint of the right edge. The height label hides if
                        // another label is visible.
                        surface.DrawLabel(bottomLeft + (bottomRight - bottomLeft) / 2, widthText, "", textBrush, strokeBrush, inverseZoom, WorldBounds.ToRectangleF(), LabelHideMode.Never, true);
                        surface.DrawLabel(topRight + (bottomRight - topRight) / 2, heightText, "", textBrush, strokeBrush, inverseZoom, WorldBounds.ToRectangleF(), LabelHideMode.IfOtherVisible, true);
                    }
                }
            }

            surface.PopTransform();
        }

        #endregion

        public override void Move(double dX, double dY)
        {
            // The entity Y values are negated, so a move of +dY in shape space subtracts from both
            // StartY and EndY.
            Area.StartX += dX;
            Area.StartY -= dY;
            Area.EndX += dX;
            Area.EndY -= dY;
            CalculateBounds();
        }

        public int Id => Area.Id;

        public ToolItemViewModel ContentViewModel { get; set; }
        public ToolItemViewModel Area3DViewerViewModel { get; set; }


        public void RefreshContentWindow()
        {
            CalculateStatistics();
        }

        public void CalculateStatistics()
        {
            Rect worldRect = WorldBounds;
            // Renders the data under the area's world rectangle with an identity matrix, passing
            // the centre with Y inverted.
            AreaMeasurements = LayoutManager.Renderer.RenderData(worldRect, Matrix.Identity, true, 1, worldRect.GetCenter().InvertY());
            minIndexes.Clear();
            maxIndexes.Clear();
            MinimumPositions.Clear();
            MaximumPositions.Clear();
            if (AreaMeasurements != null)
            {
                double min = double.MaxValue;
                double max = double.MinValue;
                double avg = 0.0;
                int avgNum = 0;
                for(int i = 0; i < AreaMeasurements.Length; i ++)
                {
                    double val = AreaMeasurements[i];
                    // Values outside [MinimumDataPoint, MaximumDataPoint) are ignored, and so are
                    // zeros when HideZeroValues is set. Skipped values count toward none of min,
                    // max or average.
                    if (val < LayoutManager.Renderer.ActiveView.MinimumDataPoint || val >= LayoutManager.Renderer.ActiveView.MaximumDataPoint) continue;
                    if (LayoutManager.Settings.HideZeroValues && val == 0) continue;
                    // A new minimum clears the index list, and the equality check that follows
                    // adds the current index. Ties therefore keep every index: values 3, 1, 1
                    // leave indexes 1 and 2.
                    if (val < min)
                    {
                        min = val;
                        minIndexes.Clear();
                    }
                    if (val == min) minIndexes.Add(i);
                    if (val > max)
                    {
                        max = val;
                        maxIndexes.Clear();
                    }
                    if (val == max) maxIndexes.Add(i);
                    avg += val;
                    avgNum++;
                }
                if (avgNum > 0) avg = avg / avgNum;
                // If nothing passed the filters, min, max and average are all stored as 0.
                if (min == double.MaxValue) min = 0;
                if (max == double.MinValue) max = 0;
                Area.CalculatedAverage = avg;
                Area.CalculatedMaximum = max;
                Area.CalculatedMinimum = min;
                foreach(int id in minIndexes)
                {
                    // Treats the buffer as rows of Width values, so with Width 100, index 250 is
                    // row 2, column 50. Width is a double, so a fractional width is truncated in
                    // the casts.
                    int row = (int)(id / Width);
                    int col = (int)(id - (row * Width));
                    MinimumPositions.Add(new Point(col, row));
                }
                foreach (int id in maxIndexes)
                {
                    int row = (int)(id / Width);
                    int col = (int)(id - (row * Width));
                    MaximumPositions.Add(new Point(col, row));
                }
            }
        }

        public void RemoveContentWindow()
        {
            if (ContentViewModel != null)
            {
                // Closing is queued on the WPF dispatcher and happens after this method returns.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ServiceManager.GetService<IWindowManagerService>().CloseTool(ContentViewModel);
                }));
            }
            if (Area3DViewerViewModel != null)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ServiceManager.GetService<IWindowManagerService>().CloseTool(Area3DViewerViewModel);
                }));
            }
        }

        public override object GetProperties()
        {
            return new AreaProperties(this, LayoutManager);
        }
    }
}
