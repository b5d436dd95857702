/*
 * Two values, Top and Bottom, naming a plate side.
 */
namespace ZENRITIX.Floormap.Services
{
    public enum PlateSide
    {
        Top,
        Bottom
    }
}
