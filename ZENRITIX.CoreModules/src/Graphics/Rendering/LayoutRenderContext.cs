using System.Collections.Generic;
using System.Windows;
using ZENRITIX.CoreModules.Graphics.Scans;
using ZENRITIX.Core.Services;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework.Graphics;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Contains information about how a layout should be rendered.
    /// </summary>
    public class LayoutRenderContext
    {
        /// <summary>
        /// Inspection being rendered.
        /// </summary>
        public Inspection Inspection { get; set; }
        /// <summary>
        /// List of scan data to render.
        /// </summary>
        public List<ScanLayoutInfo> ScansToRender { get; set; }
        /// <summary>
        /// List of shapes to render.
        /// </summary>
        public List<IShape> ShapesToRender { get; set; }
        /// <summary>
        /// View.
        /// </summary>
        public View View { get; set; }
        /// <summary>
        /// Blend mode to apply.
        /// </summary>
        public BlendMode BlendMode { get; set; }
        /// <summary>
        /// GLobal transform to apply to the draw stage.
        /// </summary>
        public Matrix globalTransform { get; set; } = Matrix.Identity;
        /// <summary>
        /// Whether to render raw values.
        /// </summary>
        public bool RenderRawValues { get; set; }
        /// <summary>
        /// Whether to hide zero values.
        /// </summary>
        public bool HideZeroValues { get; set; }
        /// <summary>
        /// Size of the render target.
        /// </summary>
        public Size TargetSize { get; set; } = new Size(1, 1);
        /// <summary>
        /// Display center.
        /// </summary>
        public Point DisplayCenter { get; set; } = new Point(0, 0);
        /// <summary>
        /// Display zoom.
        /// </summary>
        public float DisplayZoom { get; set; } = 1;
        /// <summary>
        /// Whether to load textures async.
        /// </summary>
        public bool LoadTexturesAsync { get; set; }
    }
}
