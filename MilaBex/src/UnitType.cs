namespace MilaBex
{
    /// <summary>
    /// Length units of the UnitConverter. The other names are the ones the program uses for the
    /// same units: metric lengths are millimetres, imperial ones inches.
    /// </summary>
    public enum UnitType
    {
        Mm,
        Cm,
        In,
        Ft,
        MilliMeter = Mm,
        MM = Mm,
        METRE = Mm,
        Metric = Mm,
        Distance = Mm,
        Inch = In,
        Imperial = In,
        DistanceUS = In
    }
}
