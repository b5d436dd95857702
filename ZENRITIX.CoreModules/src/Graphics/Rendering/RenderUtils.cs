/*
 * Scales the view bounds uniformly so that their longer side equals the longer side of
 * maxImageSize, and returns that scale. For example, a 400x200 view with a 1000x800 maximum gives
 * scale 2.5 and size 1000x500.
 */
using System;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Rendering {
    public static class RenderUtils {

        public static Size CalculateImageSize(Rect viewBounds, Size maxImageSize, out double scaleFactor) {

            var maxDimensionOfView = Math.Max(viewBounds.Width, viewBounds.Height);
            var maxDimensionOfTarget = Math.Max(maxImageSize.Width, maxImageSize.Height);
            scaleFactor = maxDimensionOfTarget / maxDimensionOfView;

            var width = viewBounds.Width * scaleFactor;
            var height = viewBounds.Height * scaleFactor;
            return new Size(width, height);
        }
    }
}
