using System;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// One machined pit of a calibration plate: where it is and how deep it goes.
    /// </summary>
    [Serializable]
    public class PitDetail
    {
        public float X;
        public float Y;
        public double Diameter;
        public double Depth;
    }
}
