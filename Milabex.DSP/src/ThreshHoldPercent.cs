namespace Milabex.DSP
{
    /// <summary>Peak detection threshold as a percentage of the signal's height (see SignalBuffer1D.PeakDetect).</summary>
    public enum ThreshHoldPercent
    {
        Percent5 = 5,
        Percent10 = 10,
        Percent25 = 25,
        Percent50 = 50,
        Percent75 = 75
    }
}
