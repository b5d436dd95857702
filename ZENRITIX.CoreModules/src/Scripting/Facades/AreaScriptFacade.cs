/*
 * Exposes one area shape on a layout to scripts: its name, bounds, statistics and extreme
 * positions, plus the measurement values and rendered colours inside its world bounds. Reads go
 * straight to the shape and its Area entity. Renaming writes through a ShapeController, then uses
 * the base class to publish a layout-modified event and refresh the property editor. The
 * view-taking overloads switch the shared renderer to another view, take the reading and switch
 * back. GetColors likewise borrows the renderer's centre, zoom and size and restores them, so
 * these calls touch state that the layout's own display also uses.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using SharpDX;
using Milabex.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class AreaScriptFacade : LayoutItemScriptFacade, IAreaScriptFacade
    {
        /// <summary>
        /// The wrapped shape; every member reads or writes through it, so the facade reflects the
        /// shape's current state rather than a snapshot.
        /// </summary>
        private AreaShape areaShape; 

        public AreaScriptFacade(AreaShape areaShape, LayoutManager layoutManager) : base(layoutManager)
        {
            this.areaShape = areaShape;
        }

        public string Name
        {
            get
            {
                return areaShape.Area.Name;
            }
            set
            {
                using (var controller = new Data.Controllers.ShapeController())
                {
                    // The entity is changed before UpdateArea so the controller persists the new
                    // name; the event and refresh then let other listeners and the property editor
                    // show it.
                    areaShape.Area.Name = value;
                    
                    controller.UpdateArea(areaShape.Area);

                    this.PublishLayoutModifiedEvent();
                    this.UpdatePropertyTool();
                }
                
            }
        }

        /// <summary>
        /// Maps an area-local point to layout coordinates: X is added to the area's X, while Y is
        /// subtracted from the area's Y. For an area at (100, 50) sized 20 by 10, the point (5, 3)
        /// becomes (105, 47). The bounds are half-open, so X equal to Width or Y equal to Height
        /// throws, as does any negative coordinate.
        /// </summary>
        public Point TransformPointToLayoutPosition(Point point)
        {
            if (point.X < 0 || point.Y < 0 || point.X >= areaShape.Width || point.Y >= areaShape.Height)
            {
                throw new Exception("Point is not within area bounds");
            }

            // Move coordinates by offset of boundary
            return new Point(areaShape.X + point.X, areaShape.Y - point.Y);
        }

        public float[] GetMeasurements()
        {
            // Renders the measurement data under the area's world bounds, passing true as the flag
            // that the three-argument RenderData call in LayoutScriptFacade names applyFilters.
            return this.LayoutManager.Renderer.RenderData(areaShape.WorldBounds, true);
        }

        /// <summary>
        /// Makes the view active on the renderer and sets its colour gradient. The gradient is the
        /// stored XML under the view's configuration id for this layout, or the default when
        /// nothing is stored or the value is blank; either way it is ranged to the view's minimum
        /// and maximum data points.
        /// </summary>
        private void LoadView(Data.EF.View view)
        {
            using (var configController = new Data.Controllers.ConfigurationController())
            {
                this.LayoutManager.Renderer.ActiveView = view;
                var gradientConfigurationId = view.GetGradientConfigurationId();
                var gradientConfigurationXml = configController.GetGlobalSettingValueOrDefault(gradientConfigurationId, view.LayoutId, (int)Data.Model.ObjectType.Layout, "");

                var gradientData = Core.Controls.GradientData.FromDefault();
                if (!string.IsNullOrWhiteSpace(gradientConfigurationXml))
                {
                    gradientData = Core.Controls.GradientData.FromXml(gradientConfigurationXml);
                }

                gradientData.RangeMinimum = view.MinimumDataPoint;
                gradientData.RangeMaximum = view.MaximumDataPoint;
                this.LayoutManager.Renderer.GradientData = gradientData;
            }
        }

        public float[] GetMeasurements(IViewScriptFacade view)
        {
            // The current view is captured first so it can be reloaded afterwards, leaving the
            // renderer on the view it had before the call. The argument must be a
            // ViewScriptFacade, since the as-cast result is dereferenced at once.
            var originalView = this.LayoutManager.Renderer.ActiveView;
            var newView = (view as ViewScriptFacade).view;

            LoadView(newView);
            var measurements = this.GetMeasurements();
            LoadView(originalView);
            return measurements;
        }

        public Color[] GetColors(IViewScriptFacade view)
        {
            var originalView = this.LayoutManager.Renderer.ActiveView;
            var newView = (view as ViewScriptFacade).view;

            LoadView(newView);
            var colors = GetColors();
            LoadView(originalView);
            return colors;
        }
        public Color[] GetColors()
        {
            // The target is sized from the area's width and height cast to int, so fractions are
            // dropped: an area 12.7 wide gives 12 pixel columns.
            var renderTarget = this.LayoutManager.Renderer.CreateRenderTarget((int)areaShape.Width, (int)areaShape.Height);
            var displayCenter = this.LayoutManager.Renderer.DisplayCenter;
            var displayZoom = this.LayoutManager.Renderer.DisplayZoom;
            var size = this.LayoutManager.Renderer.Size;

            // IsLoading is raised for the off-screen render, and its earlier value is put back in
            // finally rather than reset to false, so a caller that was already loading keeps that
            // state.
            var wasLoading = this.LayoutManager.IsLoading;
            this.LayoutManager.IsLoading = true;
            try
            {
                // Centring on the area with zoom 1 and a viewport resized to the area's size
                // frames just the area for the render; the centre's Y is inverted before use.
                this.LayoutManager.Renderer.DisplayCenter = areaShape.WorldBounds.GetCenter().InvertY();
                this.LayoutManager.Renderer.DisplayZoom = 1;
                this.LayoutManager.Renderer.Resize((int)areaShape.Width, (int)areaShape.Height);
                this.LayoutManager.Renderer.Render(areaShape.WorldBounds, renderTarget, 0, Vector2.Zero, true, true);
                return renderTarget.GetData<Color>();
            }
            finally
            {
                // Restored in the reverse order of the changes, and inside finally, so the display
                // returns to its previous size, zoom and centre even if rendering throws.
                this.LayoutManager.Renderer.Resize((int)size.Width, (int)size.Height);
                this.LayoutManager.Renderer.DisplayZoom = displayZoom;
                this.LayoutManager.Renderer.DisplayCenter = displayCenter;
                this.LayoutManager.IsLoading = wasLoading;
            }
        }

        public Rect Bounds
        {
            get
            {
                return areaShape.WorldBounds;
            }

            set
            {
                // Area bounds cannot be changed through scripts; the getter returns the shape's
                // world bounds.
                throw new NotSupportedException();
            }
        }

        public void CalculateStatistics()
        {
            this.areaShape.CalculateStatistics();
        }

        public double CalculatedAverage
        {
            get
            {
                // An unset statistic reads as 0, so a missing value cannot be told apart from a
                // real zero; the same holds for the minimum and maximum below.
                return this.areaShape.Area.CalculatedAverage.HasValue ? this.areaShape.Area.CalculatedAverage.Value : 0;
            }
        }
        public double CalculatedMinimum
        {
            get
            {
                return this.areaShape.Area.CalculatedMinimum.HasValue ? this.areaShape.Area.CalculatedMinimum.Value : 0;
            }
        }
        public double CalculatedMaximum
        {
            get
            {
                return this.areaShape.Area.CalculatedMaximum.HasValue ? this.areaShape.Area.CalculatedMaximum.Value : 0;
            }
        }

        public IReadOnlyList<Point> MinimumPositions
        {
            get
            {
                // Wrapped with AsReadOnly so scripts cannot modify the shape's list through this
                // property.
                return this.areaShape.MinimumPositions.AsReadOnly();
            }
        }
        public IReadOnlyList<Point> MaximumPositions
        {
            get
            {
                return this.areaShape.MaximumPositions;
            }
        }

        public ILayoutScriptFacade Layout
        {
            get
            {
                // A new layout facade is built on each read, so it does not share the ActiveView
                // cache of any earlier one.
                return new LayoutScriptFacade(this.LayoutManager);
            }
        }
    }
}
