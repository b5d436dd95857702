/*
 * Plain holder for a B-scan's width, minimum and maximum height and time.
 */
namespace Milabex.DSP.UT
{
    public class BScanInfo
    {
        public double Width { get; set; }
        public double MinHeight { get; set; }
        public double MaxHeight { get; set; }
        public double Time { get; set; }

        public BScanInfo()
        {

        }
    }
}
