/*
 * Lists the two tiling directions, horizontal and vertical.
 */
namespace ZENRITIX.Core.WPF
{
    public enum TileDirection
    {
        Horizontal,
        Vertical
    }
}
