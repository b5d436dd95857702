using System.Drawing;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// A raw reading under a point of a plate: the track it came from, the point in that track's
    /// coordinates and the value.
    /// </summary>
    public class DataReading
    {
        public int TrackNumber;
        public Point TrackLevelLocation;
        public int Reading;
    }
}
