/*
 * A section line on the layout (a BScan entity): the line along which a profile or a B-scan is taken.
 * The entity stores Y inverted (as modifications do); StartPoint and EndPoint are in world space.
 * Its viewer (profile or B-scan) is its content window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Services;
using SharpDX;
using SharpDX.Direct2D1;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class SectionShape : BaseShape, ISelectable, IRotatable, IHasContent
    {
        private const double DISTANCE_FUDGE = 5;
        private const float ARROW_SIZE = 8;

        public SectionShape(BScan section, LayoutManager layoutManager) : base(layoutManager)
        {
            Section = section;
            Entity = section;
            ObjectType = ObjectType.Section;
            RenderLayer = RenderLayer.ViewSpecific;
            Scale = new Vector2(1);
            ControlPoints.Add(new ControlPoint(this, () => StartPoint, ControlPointBehavior.Snap));
            ControlPoints.Add(new ControlPoint(this, () => EndPoint, ControlPointBehavior.Snap));
        }

        public BScan Section { get; private set; }

        public Point StartPoint
        {
            get { return new Point(Section.StartX, -Section.StartY); }
            set
            {
                Section.StartX = value.X;
                Section.StartY = -value.Y;
                CalculateBounds();
            }
        }

        public Point EndPoint
        {
            get { return new Point(Section.EndX, -Section.EndY); }
            set
            {
                Section.EndX = value.X;
                Section.EndY = -value.Y;
                CalculateBounds();
            }
        }

        public override void CalculateBounds()
        {
            WorldBounds = new Rect(StartPoint, EndPoint);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }

        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            double distance = Milabex.Maths.Geometry.LineToPointDistance(StartPoint, EndPoint, worldPosition, true);
            return distance < DISTANCE_FUDGE * displayZoom;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);

            float inverseZoom = (float)(1 / displayZoom);
            float strokeWidth = (float)(2 / inverseZoom);

            // Drawing space has Y inverted: the entity's stored values are already in it.
            var p1 = new Vector2((float)Section.StartX, (float)Section.StartY);
            var p2 = new Vector2((float)Section.EndX, (float)Section.EndY);

            var activeView = LayoutManager.Renderer.ActiveView;
            if (Section.ViewId == 0 || activeView == null || Section.ViewId == activeView.Id)
            {
                Brush strokeBrush = GetDefaultStrokeBrush(surface, inverted);
                surface.DrawLine(p1, p2, strokeBrush, strokeWidth);
                surface.DrawArrow(p2, p2 - p1, strokeBrush, distance: ARROW_SIZE, strokeWidth: inverseZoom);

                if (!string.IsNullOrEmpty(Section.Name))
                {
                    surface.DrawLabel(p1, Section.Name, "", GetDefaultTextBrush(surface, inverted), strokeBrush, inverseZoom, WorldBounds.ToRectangleF(), LabelHideMode.Never, true);
                }
            }
            else
            {
                Brush brush = GetDisabledBrush(surface);
                surface.DrawLine(p1, p2, brush, strokeWidth);
                surface.DrawArrow(p2, p2 - p1, brush, distance: ARROW_SIZE, strokeWidth: inverseZoom);
            }

            surface.PopTransform();
        }

        public override void Move(double dX, double dY)
        {
            Section.StartX += dX;
            Section.StartY -= dY;
            Section.EndX += dX;
            Section.EndY -= dY;
            CalculateBounds();
            RefreshContentWindow();
        }

        public void Rotate(double deltaAngle, Point center)
        {
            Point start = StartPoint.Rotate(center, -deltaAngle);
            Point end = EndPoint.Rotate(center, -deltaAngle);
            Section.StartX = start.X;
            Section.StartY = -start.Y;
            Section.EndX = end.X;
            Section.EndY = -end.Y;
            CalculateBounds();
            RefreshContentWindow();
        }

        public void SetRotation(double angle)
        {
        }

        public bool AllowRotate()
        {
            return true;
        }

        [Browsable(false)]
        public override StrokeRenderingMode StrokeRenderingMode { get; set; }

        public override object GetProperties()
        {
            return new SectionProperties(this, LayoutManager);
        }

        #region IHasContent

        public ToolItemViewModel ContentViewModel { get; set; }

        /// <summary>
        /// Rebuilds the viewer's image after the section or the data under it changed.
        /// </summary>
        public void RefreshContentWindow()
        {
            var bscanViewer = ContentViewModel as BScanViewerViewModel;
            if (bscanViewer != null)
            {
                bscanViewer.RegenerateBitmap();
                return;
            }

            var profileViewer = ContentViewModel as ProfileViewerViewModel;
            if (profileViewer != null)
            {
                profileViewer.RegenerateBitmap();
            }
        }

        public void RemoveContentWindow()
        {
            if (ContentViewModel != null)
            {
                var viewModel = ContentViewModel;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ServiceManager.GetService<IWindowManagerService>().CloseTool(viewModel);
                }));
            }
        }

        #endregion
    }
}
