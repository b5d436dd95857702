using System;
using System.Windows;

namespace Milabex.Maths
{
    public static class Geometry
    {
        /// <summary>
        /// Distance from <paramref name="point"/> to the line through <paramref name="start"/> and <paramref name="end"/>,
        /// or to the segment between them when <paramref name="isSegment"/>.
        /// </summary>
        public static double LineToPointDistance(Point start, Point end, Point point, bool isSegment = false)
        {
            Vector line = end - start;
            double lengthSquared = line.LengthSquared;
            if (lengthSquared == 0)
                return (point - start).Length;
            double t = Vector.Multiply(point - start, line) / lengthSquared;
            if (isSegment)
                t = Math.Max(0, Math.Min(1, t));
            return (point - (start + t * line)).Length;
        }
    }
}
