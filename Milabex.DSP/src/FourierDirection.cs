/*
 * Transform direction values, with Forward as +1 and Backward as -1.
 */
namespace Milabex.DSP
{
    public enum FourierDirection
    {
        Forward = 1,
        Backward = -1
    }
}
