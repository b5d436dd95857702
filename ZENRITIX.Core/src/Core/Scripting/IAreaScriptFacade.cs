using System.Collections.Generic;
using System.Windows;
using Color = SharpDX.Color;

namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Represents an area inside a layout
    /// </summary>
    public interface IAreaScriptFacade
    {
        /// <summary>
        /// Gets or sets the name of this instance
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Returns a 1 dimensional array of float containing all the measurements
        /// </summary>
        /// <returns></returns>
        float[] GetMeasurements();

        /// <summary>
        /// Returns a 1 dimensional array of float containing all the measurements for the provided view
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        float[] GetMeasurements(IViewScriptFacade view);

        /// <summary>
        /// Transforms a point from location coordinates to the position inside the layout
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Point TransformPointToLayoutPosition(Point point);

        Color[] GetColors();

        Color[] GetColors(IViewScriptFacade view);

        Rect Bounds { get; set; }

        void CalculateStatistics();
        double CalculatedAverage { get; }
        double CalculatedMinimum { get; }
        double CalculatedMaximum { get; }
        IReadOnlyList<Point> MinimumPositions { get; }
        IReadOnlyList<Point> MaximumPositions { get; }

        ILayoutScriptFacade Layout { get; }
    }
}
