/*
 * Contract for drawing one scan layer into an off-screen target. The scan, layer, gradient and
 * filter pipeline decide what is drawn, while DisplayZoom and DisplayCenter decide which part of
 * it is shown. GetScanBounds reports where the scan lies, and ScanCompositor is exposed for
 * combining results. The render target has a fixed pixel size.
 */
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Data.EF;
using SharpDX.Toolkit.Graphics;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Defines a renderer for crscan data
    /// </summary>
    public interface IScanRenderer
    {
        /// <summary>
        /// Gets or sets the gradient data.
        /// </summary>
        /// <value>
        /// The gradient data.
        /// </value>
        GradientData GradientData { get; set; }

        FilterPipeline FilterPipeline { get; set; }

        /// <summary>
        /// Gets or sets the scan data.
        /// </summary>
        /// <value>
        /// The scan data.
        /// </value>
        Scan Scan { get; set; }

        /// <summary>
        /// Gets or sets the scan layer.
        /// </summary>
        /// <value>
        /// The scan layer.
        /// </value>
        ScanLayer ScanLayer { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how much of the data should be shown.
        /// </summary>
        /// <value>
        /// The data percent.
        /// </value>
        double DisplayZoom { get; set; }

        /// <summary>
        /// Gets or sets the center of this layout on the display.
        /// </summary>
        /// <value>
        /// The display center.
        /// </value>
        Point DisplayCenter { get; set; }

        int Width { get; }

        int Height { get; }

        Rect GetScanBounds();

        ScanCompositor ScanCompositor { get; }

        /// <summary>
        /// Width and Height have no setters, so this is the only member that changes the target's
        /// size.
        /// </summary>
        void Resize(int width, int height);

        /// <summary>
        /// Gets the source RenderTarget of this render. notice the RenderTarget expects bgr format not rgb
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        RenderTarget2D RenderTarget { get; }
    }
}
