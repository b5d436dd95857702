/*
 * Three plate orientations; Annular is zero, so it is the default value.
 */
namespace ZENRITIX.Data.Model
{
    public enum PlateOrientation
    {
        Annular = 0,
        Horizontal = 1,
        Vertical = 2
    }
}
