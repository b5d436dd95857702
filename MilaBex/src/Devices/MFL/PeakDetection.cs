using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// Finds the peaks of a signal (X = position, Y = value).
    /// </summary>
    public static class PeakDetection
    {
        /// <summary>
        /// Walks the signal keeping the highest and lowest value seen; a maximum counts as a peak
        /// (in ends) once the signal has fallen more than threshold below it, and a minimum as a
        /// valley (in starts, where a peak begins) once it has risen more than threshold above it.
        /// </summary>
        public static void PeakDetect(PointF[] data, float threshold, out List<PointF> starts, out List<PointF> ends)
        {
            starts = new List<PointF>();
            ends = new List<PointF>();
            if (data == null || data.Length == 0)
                return;
            var max = data[0];
            var min = data[0];
            var lookForMax = true;
            foreach (var p in data)
            {
                if (p.Y > max.Y) max = p;
                if (p.Y < min.Y) min = p;
                if (lookForMax)
                {
                    if (p.Y < max.Y - threshold)
                    {
                        ends.Add(max);
                        min = p;
                        lookForMax = false;
                    }
                }
                else if (p.Y > min.Y + threshold)
                {
                    starts.Add(min);
                    max = p;
                    lookForMax = true;
                }
            }
        }

        /// <summary>
        /// Keeps the peaks at least margin away from both ends of a signal of the given length,
        /// strongest first, at most four (the 80, 60, 40 and 20 percent pits of a calibration
        /// plate).
        /// </summary>
        public static List<PointF> FilterCalibrationPeaks(List<PointF> peaks, int length, int margin)
        {
            return peaks
                .Where(p => p.X >= margin && p.X < length - margin)
                .OrderByDescending(p => p.Y)
                .Take(4)
                .ToList();
        }
    }
}
