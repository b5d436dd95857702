using System;

namespace Milabex.Maths
{
    public static class MathUtil
    {
        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>The multiple of <paramref name="increment"/> nearest to <paramref name="value"/>.</summary>
        public static double RoundToNearest(double value, double increment)
        {
            if (increment == 0)
                return value;
            return Math.Round(value / increment) * increment;
        }
    }
}
