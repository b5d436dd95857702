/*
 * Four plate corners numbered 1 to 4; a zero value names no corner.
 */
namespace ZENRITIX.Data.Model
{
    public enum PlateReferencePoint
    {
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomRight = 4
    }
}
