using ZENRITIX.Core.Scripting;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Scripting;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZENRITIX.Core.Scripting.Facades;

namespace ZENRITIX.Framework
{
    public class Area : IExtensible
    {
        /// <summary>
        /// The area script facade.
        /// </summary>
        private IAreaScriptFacade areaScriptFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="Area"/> class.
        /// </summary>
        /// <param name="areaScriptFacade">The area script facade.</param>
        public Area(IAreaScriptFacade areaScriptFacade)
        {
            this.areaScriptFacade = areaScriptFacade;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.areaScriptFacade.Name; }
            set { this.areaScriptFacade.Name = value; }
        }

        /// <summary>
        /// Transforms a point to layout position.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        public Point TransformPointToLayoutPosition(Point point)
        {
            return this.areaScriptFacade.TransformPointToLayoutPosition(point);
        }

        /// <summary>
        /// Gets the measurements for all the data in the layout.
        /// </summary>
        /// <returns></returns>
        public float[] GetMeasurements()
        {
            return this.areaScriptFacade.GetMeasurements();
        }

        /// <summary>
        /// Gets the complete list of measurements from the layout scans. 
        /// The measurements are in mm or degrees.
        /// The vector is in the form of 
        /// [x,y]
        ///  0 1
        /// c = width
        /// r = height
        /// [c,r] = [c * r > 1 ]
        /// the format of the measuremnt is : x,y,t,p
        /// t = time stamp in unix time (milliseconds)
        /// p = pressure from 0 to 1.
        /// (x,y) is for the sensor
        /// (x + w, y + h) is for the sensor + width;
        /// p = -1 for missing data.
        /// </summary>
        /// <param name="view">The view of which parameters to use to colorize the area.</param>
        public float[] GetMeasurements(View view)
        {
            return this.areaScriptFacade.GetMeasurements(view.viewScriptFacade);
        }

        /// <summary>
        /// Gets the colors.
        /// </summary>
        /// <returns>Color[].</returns>
        public Color[] GetColors()
        {
            SharpDX.Color[] colors = this.areaScriptFacade.GetColors();
            Color[] returnColors = new Color[colors.Length];

            for (int i = 0; i < colors.Length; i++)
            {
                SharpDX.Color color = colors[i];
                returnColors[i] = new Color(color.B, color.G, color.R);
            }

            return returnColors;
        }

        /// <summary>
        /// Gets the colors.
        /// </summary>
        /// <returns>Color[].</returns>
        public Color[] GetColors(View view)
        {
            SharpDX.Color[] colors = this.areaScriptFacade.GetColors(view.viewScriptFacade);
            Color[] returnColors = new Color[colors.Length];

            for (int i = 0; i < colors.Length; i++)
            {
                SharpDX.Color color = colors[i];
                returnColors[i] = new Color(color.B, color.G, color.R);
            }

            return returnColors;
        }

        /// <summary>
        /// Return the initial bounds.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return this.areaScriptFacade.Bounds;
            }
        }

        /// <summary>
        /// Calculates the statistics.
        /// </summary>
        public void CalculateStatistics()
        {
            this.areaScriptFacade.CalculateStatistics();
        }

        /// <summary>
        /// Gets the average.
        /// </summary>
        /// <value>The average.</value>
        public float AverageMeasurement
        {
            get
            {
                return (float)this.areaScriptFacade.CalculatedAverage;
            }
        }

        /// <summary>
        /// Gets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public float MinimumMeasurement
        {
            get
            {
                return (float)this.areaScriptFacade.CalculatedMinimum;
            }
        }

        /// <summary>
        /// Gets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public float MaximumMeasurement
        {
            get
            {
                return (float)this.areaScriptFacade.CalculatedMaximum;
            }
        }

        /// <summary>
        /// Gets the minimum positions.
        /// </summary>
        /// <value>The minimum positions.</value>
        public IReadOnlyList<Point> MinimumPositions
        {
            get { return this.areaScriptFacade.MinimumPositions; }
        }

        /// <summary>
        /// Gets the maximum positions.
        /// </summary>
        /// <value>The maximum positions.</value>
        public IReadOnlyList<Point> MaximumPositions
        {
            get { return this.areaScriptFacade.MaximumPositions; }
        }

        /// <summary>
        /// Gets the layout this area belongs to.
        /// </summary>
        /// <value>The layout.</value>
        public Layout Layout
        {
            get
            {
                return new Layout(this.areaScriptFacade.Layout);
            }
        }
    }
}
