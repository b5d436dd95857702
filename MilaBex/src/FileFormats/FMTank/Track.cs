using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Xna.Framework;
using MilaBex.SignalProcessing;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// One scan path over a plate, from Position to End in the plate's own (normal) coordinates,
    /// Width wide. Each pass of the scanner along it is a segment (TrackDataSet).
    /// </summary>
    [Serializable]
    public class Track
    {
        public List<TrackDataSet> Segments = new List<TrackDataSet>();
        public PointF Position;
        public PointF End;
        public int Width = 300;
        public bool FromDatum = true;
        /// <summary>
        /// False once a scan of the track may no longer be resumed.
        /// </summary>
        public bool Resumable = true;
        /// <summary>
        /// Sensors left out at each edge of every 64-channel block of this track's data.
        /// </summary>
        public int EdgeChannelsRemoved;
        /// <summary>
        /// The calibration the track was scanned with.
        /// </summary>
        public ConfigDetails Calibration;
        /// <summary>
        /// Set by an importer: the file the track was read from, and its ends on the plate and on the layout.
        /// </summary>
        [NonSerialized]
        public string TrackFilePath;
        [NonSerialized]
        public SharpDX.Vector2 PlateStart, PlateEnd, LayoutStart, LayoutEnd;

        public bool HasScans()
        {
            return Segments != null && Segments.Count > 0;
        }

        public Vector2 GetDirection()
        {
            return new Vector2(End.X - Position.X, End.Y - Position.Y);
        }

        public int ChannelsToRemove()
        {
            return EdgeChannelsRemoved;
        }

        public int CalculateMaxDefect()
        {
            return Segments.Select(s => s.MaxDefect).Concat(new[] { int.MinValue }).Max();
        }

        public int CalculateMinDefect()
        {
            return Segments.Select(s => s.MinDefect).Concat(new[] { int.MaxValue }).Min();
        }

        /// <summary>
        /// The TOP value of the given 64-channel set under a point of the plate (normal
        /// coordinates), or double.MinValue where no segment of this track covers it.
        /// </summary>
        public double GetReading(PointF locationOnPlate, Plate plate, int set)
        {
            return GetGridReading(locationOnPlate, plate, set, FilterSandbox.FilteredSet.TOP, plate.AssociatedCalibrationIndex, 0);
        }

        /// <summary>
        /// The highest value of a filtered set within sampleSize of a point of the plate, over
        /// the segments of this track that cover it; double.MinValue where none does.
        /// </summary>
        public double GetGridReading(PointF locationOnPlate, Plate plate, int set, FilterSandbox.FilteredSet filterSet, int calibrationIndex, float sampleSize)
        {
            var max = double.MinValue;
            if (Segments == null)
                return max;
            var half = sampleSize / 2;
            foreach (var segment in Segments)
            {
                if (segment.filterSandbox == null)
                    continue;
                var data = segment.filterSandbox.GetData(filterSet);
                foreach (var cell in segment.GetCells(this, locationOnPlate, half, data.GetLength(0)))
                {
                    var column = set * 64 + cell.Y;
                    if (column < data.GetLength(1))
                        max = Math.Max(max, data[cell.X, column]);
                }
            }
            return max;
        }
    }
}
