/*
 * Declares a drawable, movable shape that also implements IQuadObject. Stroke and fill colors are
 * nullable SharpDX colors. Position, scale and rotation use SharpDX vector and float types, while
 * the backing IShapeEntity stores them as doubles and its colors as strings. Draw renders onto a
 * Direct2D surface using a zoom, a global transform, a render layer and an invert flag; control
 * points are drawn by a separate call.
 */
using ZENRITIX.Data.EF;
using Milabex.Collections;
using Milabex.Graphics;
using Milabex.Graphics.Direct2D;
using Milabex.WPF;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZENRITIX.Data.Model
{
    public interface IShape : IQuadObject, IMovable
    {
        Nullable<SharpDX.Color> StrokeColor { get; set; }
        Double StrokeWidth { get; set; }
        Nullable<SharpDX.Color> FillColor { get; set; }
        StrokeRenderingMode StrokeRenderingMode { get; set; }
        Vector2 Position { get; set; }
        Vector2 Scale { get; set; }
        float Rotation { get; set; }
        int ZIndex { get; set; }

        Rect Bounds { get; }
        Rect WorldBounds { get; }
        /// <summary>
        /// The hit test takes a WPF point and the display zoom, unlike Position, which is a SharpDX
        /// vector.
        /// </summary>
        bool InActualBounds(System.Windows.Point position, double displayZoom);
        List<IControlPoint> ControlPoints { get; }
        IShapeEntity Entity { get; }
        ObjectType ObjectType { get; }

        void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert);
        void DrawControlPoints(Direct2DSurface surface, double displayZoom, bool invert);
        void Build();
    }
}
