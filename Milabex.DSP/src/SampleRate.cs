namespace Milabex.DSP
{
    public static class SampleRate
    {
        /// <summary>
        /// Returns the sample rate of the supplied PCM format value
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa914457.aspx
        /// </summary>
        public static double ToHz(this int _value)
        {
            switch(_value)
            {
                case 0: return 50;  // 50
                case 1: return 25;  // 25
                case 2: return 12.5; // 12.5
                case 3: return 6.25; // 6.25
                default: return (_value / 1000.0); // 8, 16, 22.05, 44.1: kHz
            }
        }
    }
}
