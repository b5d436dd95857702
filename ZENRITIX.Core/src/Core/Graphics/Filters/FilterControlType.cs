/*
 * Lists a filter control's value kinds: boolean, floating-point and integer.
 */
namespace ZENRITIX.Core.Graphics.Filters
{
    public enum FilterControlType
    {
        Boolean,
        FloatingPoint,
        Integer
    }
}
