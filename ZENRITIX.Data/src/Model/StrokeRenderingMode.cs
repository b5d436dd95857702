/*
 * Two stroke modes; Fixed is zero and so the default value.
 */
namespace ZENRITIX.Data.Model
{
    public enum StrokeRenderingMode
    {
        Fixed = 0,
        Scaled = 1
    }
}
