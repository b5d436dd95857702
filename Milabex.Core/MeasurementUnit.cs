using System;
using System.Globalization;

namespace Milabex.Core
{
    /// <summary>
    /// A system of units for lengths shown to the user. Values are kept in millimetres;
    /// a unit converts them to its small unit (mm, in) and its large unit (m, ft).
    /// </summary>
    public class MeasurementUnit
    {
        public static readonly MeasurementUnit Metric = new MeasurementUnit
        {
            Name = "Metric",
            SmallUnitName = "mm",
            SmallUnitMultiplier = 1.0,
            LargeUnitName = "m",
            LargeUnitMultiplier = 1000.0
        };

        public static readonly MeasurementUnit Imperial = new MeasurementUnit
        {
            Name = "Imperial",
            SmallUnitName = "in",
            SmallUnitMultiplier = 25.4,
            LargeUnitName = "ft",
            LargeUnitMultiplier = 304.8
        };

        public MeasurementUnit()
        {
            SmallUnitMultiplier = 1.0;
            LargeUnitMultiplier = 1.0;
        }

        public string Name { get; set; }

        public string SmallUnitName { get; set; }

        /// <summary>Millimetres in one small unit.</summary>
        public double SmallUnitMultiplier { get; set; }

        public string LargeUnitName { get; set; }

        /// <summary>Millimetres in one large unit.</summary>
        public double LargeUnitMultiplier { get; set; }

        /// <param name="decimals">Digits to round to; 0 leaves the value unrounded.</param>
        public double ToSmallUnitFromMM(double mm, int decimals = 0)
        {
            return Round(mm / SmallUnitMultiplier, decimals);
        }

        /// <param name="decimals">Digits to round to; 0 leaves the value unrounded.</param>
        public double ToLargeUnitFromMM(double mm, int decimals = 0)
        {
            return Round(mm / LargeUnitMultiplier, decimals);
        }

        public double ToMMFromSmallUnit(double value)
        {
            return value * SmallUnitMultiplier;
        }

        public double ToMMFromLargeUnit(double value)
        {
            return value * LargeUnitMultiplier;
        }

        /// <summary>
        /// Label for a length in mm: in the large unit, or in the small unit when the
        /// length is below <paramref name="largeUnitThreshold"/> large units.
        /// </summary>
        public string GetLabelText(double mm, double largeUnitThreshold)
        {
            double large = ToLargeUnitFromMM(mm);
            if (Math.Abs(large) >= largeUnitThreshold)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0:0.###} {1}", large, LargeUnitName);
            }
            return string.Format(CultureInfo.CurrentCulture, "{0:0.##} {1}", ToSmallUnitFromMM(mm), SmallUnitName);
        }

        public override string ToString()
        {
            return Name;
        }

        private static double Round(double value, int decimals)
        {
            return decimals > 0 ? Math.Round(value, Math.Min(decimals, 15)) : value;
        }
    }
}
