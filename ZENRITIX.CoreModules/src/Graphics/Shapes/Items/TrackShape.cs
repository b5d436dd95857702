/*
 * Draws a track as a line between the start and end stored in a TrackInfo, with an arrow at the
 * midpoint, and moves or rotates it by rewriting those stored coordinates. The TrackInfo is the
 * only state. StartPoint, EndPoint, Move and Rotate write to it directly and then recalculate
 * bounds, which raises the bounds-changed event. Rotation is applied to the two points rather than
 * kept as an angle, so SetRotation and UpdateEntity have nothing to do.
 */
using System;
using Milabex.Graphics.Direct2D;
using Milabex.Core;
using System.Windows;
using ZENRITIX.Data.Model;
using SharpDX;
using ZENRITIX.Data.EF;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes.Items
{
    /// <summary>
    /// Simple track renderable using line + arrow
    /// </summary>
    public class TrackShape : BaseShape, ISelectable, IRotatable
    {
        TrackInfo trackInfo;
        public TrackShape(TrackInfo trackInfo, LayoutManager layoutManager) : base(layoutManager)
        {
            this.trackInfo = trackInfo;
            // The same TrackInfo instance becomes the shape's entity, so edits here are edits to
            // it.
            Entity = trackInfo;
            ObjectType = ObjectType.Probe;
            RenderLayer = RenderLayer.Back;
            Scale = new Vector2(1f);
            StrokeColor = Color.DarkOrange;
        }
        
        public Point StartPoint
        {
            get
            {
                return new Point(trackInfo.PositionX, trackInfo.PositionY);
            }
            set
            {
                trackInfo.PositionX = value.X;
                trackInfo.PositionY = value.Y;
                // Each endpoint change refreshes the bounds and notifies listeners.
                CalculateBounds();
            }
        }

        public Point EndPoint
        {
            get
            {
                return new Point(trackInfo.EndX, trackInfo.EndY);
            }
            set
            {
                trackInfo.EndX = value.X;
                trackInfo.EndY = value.Y;
                CalculateBounds();
            }
        }

        public override void CalculateBounds()
        {
            // The two-point Rect covers both points in either order. For example, (10,5) and (4,9)
            // give X 4, Y 5, width 6 and height 4.
            WorldBounds = new Rect(StartPoint, EndPoint);
            // The local bounds keep the size but sit at the origin.
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
            RaiseBoundsChanged();
        }

       
        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            // Always false, so a point test through this override never reports a hit.
            return false;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert)
        {
            if (!LayoutManager.Settings.HideTrackIndicators)
            {
                surface.PushTransform(globalTransform);
                // oneOnZoom works out to displayZoom itself. For example, zoom 4 gives scale 0.25
                // and a line width of 4.
                float scale = (float)(1 / displayZoom);
                var oneOnZoom = 1 / scale;

                // Y is negated to match the inverted axis used by the other layout shapes.
                Vector2 start = new Vector2((float)trackInfo.PositionX, (float)-trackInfo.PositionY);
                Vector2 end = new Vector2((float)trackInfo.EndX, (float)-trackInfo.EndY);

                Vector2 dir = end - start;
                dir.Normalize();

                var strokeBrush = GetStrokeBrush(surface, invert);
                surface.DrawLine(start, end, strokeBrush, oneOnZoom);
                // The arrow sits at the midpoint and points from start toward end, so it shows the
                // track's direction.
                Vector2 arrowLocation = start + ((end - start) / 2f);
                surface.DrawArrow(arrowLocation, end - start, strokeBrush, 5f, scale);
                // This pop balances the globalTransform push made above.
                surface.PopTransform();
            }
        }

       

        public override void Move(double dX, double dY)
        {
            // Both ends move by the same delta, so the track keeps its length and direction.
            trackInfo.PositionX += dX;
            trackInfo.PositionY += dY;
            trackInfo.EndX += dX;
            trackInfo.EndY += dY;
            CalculateBounds();
        }

        /// <summary>
        /// Rotates this track
        /// </summary>
        /// <param name="deltaAngle">Delta angle.</param>
        /// <param name="center">Center.</param>
        public void Rotate(double deltaAngle, Point center)
        {
            Point start = new Point(trackInfo.PositionX, trackInfo.PositionY);
            Point end = new Point(trackInfo.EndX, trackInfo.EndY);

            // Both ends are rotated about the same centre, using the negated angle.
            Point newStart = start.Rotate(center, -deltaAngle);
            Point newEnd = end.Rotate(center, -deltaAngle);

            trackInfo.PositionX = newStart.X;
            trackInfo.PositionY = newStart.Y;
            trackInfo.EndX = newEnd.X;
            trackInfo.EndY = newEnd.Y;
            CalculateBounds();
        }
        
        public void SetRotation(double rotation)
        {
           //not used, rotation is applied directly to the start and end points.
        }

        public bool AllowRotate()
        {
            // Always true, so the track can always be rotated.
            return true;
        }

        public void UpdateEntity()
        {
           
        }
    }
}
