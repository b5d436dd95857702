/*
 * Base shape that draws itself from a list of parsed paths, filling and then stroking each path in
 * turn. It can replace every path's colours with override colours. Assigning `Paths` recomputes
 * the bounds at once. World bounds are the union of the path bounds, flipped in Y and offset by
 * `Position`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using SharpDX;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class PinXAMLShape : BaseShape
    {
        private IEnumerable<Path> paths;
        public IEnumerable<Path> Paths
        {
            get { return paths; }
            // `Paths` must not be null once set, because `CalculateBounds` and `Draw` both loop
            // over it.
            set
            {
                paths = value;
                CalculateBounds();
            }
        }

        public Color? FillOverrideColor { get; set; }
        public Color? StrokeOverrideColor { get; set; }

        public Boolean FixedStroke { get; set; }

        public Boolean FixedZoom { get; set; }

        public PinXAMLShape(LayoutManager layoutManager)
            : base(layoutManager)
        {

        }

        public override void CalculateBounds()
        {
            // Starts empty so the first union takes the first path's bounds. If there are no
            // paths, the result falls back to a zero rectangle at the origin.
            Rect bounds = Rect.Empty;
            foreach (var path in Paths)
            {
                var pathBounds = path.PathGeometry.GetBounds().ToRectangleF();
                bounds.Union(new Rect(pathBounds.Left, pathBounds.Top, pathBounds.Width, pathBounds.Height));
            }
            if (bounds.IsEmpty)
                bounds = new Rect();

            // Path Y grows downward but world Y grows upward, so the top edge is flipped. Path
            // bounds with Y −40 and height 30 give world Y = Position.Y + 10.
            WorldBounds = new Rect(Position.X + bounds.X, Position.Y + (-bounds.Y - bounds.Height), bounds.Width, bounds.Height);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);
            var renderingInvStrokeWidth = (float)(1 / displayZoom);

            foreach (var path in Paths)
            {
                // An override colour replaces the colour of every path. Without one, each path
                // keeps its own fill and stroke colour.
                var brush = FillOverrideColor == null ? surface.GetBrush(path.FillColor) : surface.GetBrush(FillOverrideColor.Value);
                surface.FillGeometry(path.PathGeometry, brush);

                var strokeBrush = StrokeOverrideColor == null ? surface.GetBrush(path.StrokeColor) : surface.GetBrush(StrokeOverrideColor.Value);
                var strokeThickness = path.StrokeThickness;

                // Scales the stroke by displayZoom / Scale.X. Thickness 2 at zoom 4 and scale 0.5
                // becomes 2 / (0.25 × 0.5) = 16. Shapes with `FixedZoom` set skip this step.
                if (FixedStroke == true && FixedZoom == false)
                    strokeThickness /= renderingInvStrokeWidth * this.Scale.X;

               surface.DrawGeometry(path.PathGeometry, strokeBrush, strokeThickness);
            }

            surface.PopTransform();
        }

        public override void Move(double dX, double dY)
        {
            base.Move(dX, dY);
        }

        /// <summary>
        /// Hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public override StrokeRenderingMode StrokeRenderingMode { get; set; }
    }
}
