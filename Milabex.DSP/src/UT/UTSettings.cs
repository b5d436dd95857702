namespace Milabex.DSP.UT
{
    public static class UTSettings
    {
        /// <summary>
        /// number of bytes to read from each side of signal location when performing RMS filter
        /// </summary>
        public const int RMS_FILTER_OFFSET = 25;
    }
}
