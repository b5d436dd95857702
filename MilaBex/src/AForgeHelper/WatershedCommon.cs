namespace MilaBex.AForgeHelper
{
    public class WatershedCommon
    {

        // Constants, marks pixel as init, mask and watershed.
        public const int INIT = -1;
        /// <summary>
        /// INIT and MASK are negative, so they never equal WSHED, which is zero.
        /// </summary>
        public const int MASK = -2;
        public const int WSHED = 0;

    }
}
