/*
 * Holds an ordered list of path segments and turns it into a Direct2D PathGeometry, edit control
 * points, world bounds and XAML. Build is the central step: it recreates the geometry, rebuilds
 * the control points, recomputes the bounds and writes the XAML to a Shape entity. Segment
 * coordinates are local. Move and Rotate change only Position and Rotation, which reach drawing
 * and hit testing through WorldMatrix. ApplyScale, in contrast, rewrites the segments themselves.
 * The geometry is a native resource, so it is disposed each time it is replaced.
 */
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using SharpDX.Direct2D1;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class PathGeometryShape : BaseShape, IHasParameters, ISelectable, IRotatable, IScalable, ICloneable
    {
        /// <summary>
        /// The minimum bounds size in world units. It is also used as the fill flattening
        /// tolerance, and, scaled by zoom, as the stroke hit width.
        /// </summary>
        const float MIN_BOUNDS_SIZE = 10;
        private List<IPathSegment> pathSegments = new List<IPathSegment>();
        public List<IPathSegment> PathSegments
        {
            get { return pathSegments; }
        }

        protected PathGeometry shapeGeometry;
        private bool isClosedPath;
        public bool IsClosedPath
        {
            get { return isClosedPath; }
            // The setter does nothing unless the value changes. On a change it updates the entity,
            // rebuilds and forces a redraw, so Entity must already be set.
            set 
            {
                if (isClosedPath != value)
                {
                    isClosedPath = value;
                    this.Entity.IsClosedPath = value;
                    Build();
                    LayoutManager.ForceDraw();
                }
            }
        }

        public PathGeometryShape(LayoutManager layoutManager) : base(layoutManager)
        {
            InitShape();
            CreateEntity();
        }

        public PathGeometryShape(LayoutManager layoutManager, Shape shapeEntity) : base(layoutManager)
        {
            InitShape();
            Entity = shapeEntity;
        }

        private void InitShape()
        {
            Scale = new Vector2(1);
            StrokeWidth = 2;
            ObjectType = ObjectType.Polyline;
            Position = Vector2.Zero;
            Scale = Vector2.One;
            Rotation = 0;
        }

        internal void RemovePathSegment(IPathSegment segment)
        {
            pathSegments.Remove(segment);
        }

        /// <summary>
        /// Callers adding many segments can pass postponeBuild and then call Build once at the end.
        /// </summary>
        public void AddPathSegment(IPathSegment segment, bool postponeBuild = false)
        {
            pathSegments.Add(segment);
            if (!postponeBuild)
                Build();
        }

        public override void Build()
        {
            CreateGeometry();
            CreateControlPoints();
            CalculateBounds();
            // XAML is written only when the entity is a Shape. Other entity types keep only the
            // geometry.
            if (this.Entity is Shape)
                (Entity as Shape).XAML = GenerateXAML();
        }

        protected virtual string GenerateXAML()
        {
            StringBuilder sb = new StringBuilder();
            if (PathSegments.Count > 0)
            {
                // The path starts with a move to the first segment's start. Each segment then
                // contributes its own command, separated by spaces.
                sb.AppendFormat(CultureInfo.InvariantCulture, "M {0},{1} ", pathSegments[0].Start.X, pathSegments[0].Start.Y);
                foreach (IPathSegment segment in PathSegments)
                {
                    sb.Append(segment.GenerateXAML());
                    sb.Append(" ");
                }
            }
            return sb.ToString();
        }

        public string GenerateOriginXAML(Point groupOrigin)
        {
            StringBuilder sb = new StringBuilder();
            if (PathSegments.Count > 0)
            {
                // The segment points are rotated by -Rotation and then translated by Position,
                // which places them in world space before they are made relative to groupOrigin.
                Matrix3x2 shapeTransform = Matrix3x2.Rotation((float)-Rotation) * Matrix3x2.Translation((float)Position.X, (float)Position.Y);
                IPathSegment firstSegment = pathSegments[0];
                Vector2 origin = Matrix3x2.TransformPoint(shapeTransform, firstSegment.Start.ToVector2()) - groupOrigin.ToVector2();
                // Y is negated so that the group XAML uses a Y-down convention.
                sb.AppendFormat(CultureInfo.InvariantCulture, "M {0},{1} ", origin.X, -origin.Y);
                foreach (IPathSegment segment in PathSegments)
                {
                    sb.Append(segment.GenerateOriginXAML(groupOrigin, shapeTransform));
                    sb.Append(" ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A dragged point changes only the geometry and bounds. The XAML is not regenerated here,
        /// and SyncXAMLToEntity is available for that.
        /// </summary>
        void controlPoint_PositionChanged(object sender, EventArgs e)
        {
            CreateGeometry();
            CalculateBounds();
        }

        protected virtual void CreateControlPoints()
        {
            ControlPoints.Clear();
            if (pathSegments.Count > 0)
            {
                // Neighbouring segments share a corner. Each segment's end point is bound to the
                // next segment's start point and added once. For three segments this gives four
                // end handles: s0.Start, s0.End+s1.Start, s1.End+s2.Start and s2.End. After those
                // come any parameter handles, such as arc controls.
                ControlPoint[] endCP = pathSegments[0].GetEndControlPoints();
                ControlPoint firstCP = endCP[0];
                firstCP.PositionChanged += controlPoint_PositionChanged;
                ControlPoints.Add(firstCP);
                ControlPoint lastCP = endCP[1];
                for (int i = 1; i < pathSegments.Count; i++)
                {
                    ControlPoint[] segmentCP = pathSegments[i].GetEndControlPoints();
                    lastCP.PositionChanged += controlPoint_PositionChanged;
                    lastCP.Bind(segmentCP[0]);
                    ControlPoints.Add(lastCP);
                    lastCP = segmentCP[1];
                }
                ControlPoints.Add(lastCP);
                lastCP.PositionChanged += controlPoint_PositionChanged;
                for (int i = 0; i < pathSegments.Count; i++)
                {
                    foreach (ControlPoint parameterCP in pathSegments[i].GetParameterControlPoints())
                    {
                        parameterCP.PositionChanged += controlPoint_PositionChanged;
                        ControlPoints.Add(parameterCP);
                    }
                }
            } 
        }

        protected void CreateGeometry()
        {
            // With no segments, the previous geometry, if any, is kept as it is.
            if (pathSegments.Count > 0)
            {
                // The old native geometry is released before the new one is created, so repeated
                // rebuilds do not leak Direct2D resources.
                if (shapeGeometry != null)
                    shapeGeometry.Dispose();
                shapeGeometry = new PathGeometry(LayoutManager.Renderer.Direct2DSurface.D2DFactory);
                using (GeometrySink geometrySink = shapeGeometry.Open())
                {
                    // The figure begins at the first segment's start. Each segment then appends up
                    // to its own end, so the segments must be contiguous.
                    geometrySink.BeginFigure(pathSegments[0].Start.ToVector2WithInvertedY(), FigureBegin.Filled);
                    foreach (IPathSegment segment in pathSegments)
                        segment.CreateGeometry(geometrySink);
                    if (IsClosedPath)
                        geometrySink.EndFigure(FigureEnd.Closed);
                    else
                        geometrySink.EndFigure(FigureEnd.Open);
                    // The sink must be closed before the geometry can be measured or drawn. The
                    // using block then disposes the sink.
                    geometrySink.Close();
                }
            }
        }
    
        public override void CalculateBounds()
        {
            if (shapeGeometry != null)
            {
                // The bounds are in Direct2D's Y-down space and include WorldMatrix.
                RectangleF rect = shapeGeometry.GetBounds(WorldMatrix).ToRectangleF();
                if (rect.Width == 0 || rect.Height == 0)
                {
                    // A perfectly horizontal or vertical path would have zero area. It is padded
                    // to 10 units in that direction so it can still be selected and its bounds
                    // shown.
                    var size = new Vector2(rect.Width == 0 ? MIN_BOUNDS_SIZE : rect.Width, rect.Height == 0 ? MIN_BOUNDS_SIZE : rect.Height);
                    rect = new RectangleF(rect.X, rect.Y, size.X, size.Y);
                }
                // This converts back to Y-up. For example, a Y-down rect with Y=-30 and Height=20
                // covers world Y from 10 to 30, which gives WorldBounds.Y = 10.
                WorldBounds = new Rect(rect.X, -(rect.Y + rect.Height), rect.Width, rect.Height);
                Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
                RaiseBoundsChanged();
            }
        }

        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            if (shapeGeometry == null)
            {
                return false;
            }
            float deltaZoom = (float)(1 / displayZoom);

            // Filled or closed paths are hit anywhere inside their area. Open, unfilled paths are
            // hit only near the stroke: at zoom 2, within a stroke width of 20 units.
            if (FillColor != null || IsClosedPath)
                return shapeGeometry.FillContainsPoint(worldPosition.ToSharpDXPointWithInvertedY(), WorldMatrix, MIN_BOUNDS_SIZE);
            else
                return shapeGeometry.StrokeContainsPoint(worldPosition.ToSharpDXPointWithInvertedY(), (MIN_BOUNDS_SIZE / deltaZoom), null, WorldMatrix);
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);
            // Segment coordinates are local, so WorldMatrix is applied on top of the global view
            // transform. Both transforms are popped at the end, in reverse order.
            surface.PushTransform(WorldMatrix);
            if (shapeGeometry != null)
            {
                float deltaZoom = (float)(1 / displayZoom); 
                // The fill is drawn first so that the stroke stays visible on top of it.
                if (FillColor != null)
                {
                    var brush = surface.GetBrush(FillColor.Value);
                    surface.FillGeometry(shapeGeometry, brush);
                }
              
                if (StrokeWidth > 0)
                {
                    Brush strokeBrush = GetStrokeBrush(surface, inverted);
                    var strokeWidth = GetRenderingStrokeWidth(deltaZoom);
                    surface.DrawGeometry(shapeGeometry, strokeBrush, strokeWidth);
                }
                
            }
            surface.PopTransform();
            surface.PopTransform();
        }

        public override object GetProperties()
        {
            return new PathGeometryShapeProperties(this, LayoutManager);
        }

        public override void Move(double dX, double dY)
        {
            // Only the position moves, and the segments are left unchanged. The shape's XAML is
            // not regenerated here.
            Position = new Vector2((float)(Position.X + dX), (float)(Position.Y + dY));
            CalculateBounds();
        }

        public void Rotate(double deltaAngle, Point center)
        {
            Vector2 translation = -center.ToVector2();
            // This translates the center to the origin, rotates by the negated angle and
            // translates back, which moves Position around center. Rotation then accumulates the
            // positive delta for WorldMatrix.
            Matrix3x2 delta = Matrix3x2.Translation(translation) * Matrix3x2.Rotation((float)-deltaAngle) * Matrix3x2.Translation(-translation);
            Position = Matrix3x2.TransformPoint(delta, Position);
            Rotation += (float)deltaAngle;
            CalculateBounds();
        }

        public void SetRotation(double angle)
        {
        }

        public virtual void ApplyScale(Point anchorPoint, double scaleX, double scaleY)
        {
            // An identity scale returns straight away, without rebuilding the geometry.
            if (scaleX == 1 && scaleY == 1)
                return;
            // The anchor is made relative to Position, because the segments are stored in local
            // coordinates.
            Point localAnchorPoint = new Point(anchorPoint.X - Position.X, anchorPoint.Y - Position.Y);
            Vector2 scale = new Vector2((float)scaleX, (float)scaleY);
            foreach (IPathSegment segment in pathSegments)
            {
                segment.Scale(localAnchorPoint, Rotation, scale.X, scale.Y);
            }
            CreateGeometry();
            CalculateBounds();
        }

        public virtual bool AllowScale()
        {
            return true;
        }

        public virtual bool AllowRotate()
        {
            return true;
        }

        public void SyncXAMLToEntity()
        {
            ((this.Entity as Shape)).XAML = GenerateXAML();
        }

        public object Clone()
        {
            // The cloned entity is stored through ShapeController before the new shape is built
            // around it.
            Shape shapeEntity = (Shape)((this.Entity as ICloneable).Clone());
            using (ShapeController ctrl = new ShapeController())
            {
                ctrl.AddShape(shapeEntity);
            }
         
            PathGeometryShape newShape = new PathGeometryShape(LayoutManager, shapeEntity);
            // The field is set directly rather than through IsClosedPath, which avoids the
            // setter's entity write, its rebuild and its forced redraw before any segments exist.
            newShape.isClosedPath = this.isClosedPath;
            foreach (IPathSegment segment in this.PathSegments)
            {
                // Segments that do not implement ICloneable are not copied into the clone.
                if (segment is ICloneable)
                    newShape.PathSegments.Add((segment as ICloneable).Clone() as IPathSegment);
            }
            // The clone is built once after all its segments are added, and then registered with
            // the renderer's ShapeManager.
            newShape.Build();
            LayoutManager.Renderer.ShapeManager.AddShape(newShape);
            return newShape;
        }
    }
}
