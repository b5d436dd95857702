/*
 * Three values that select top data, bottom data, or both together.
 */
namespace ZENRITIX.Floormap.Services.Importers
{
    public enum SegmentDataSource
    {
        Top,
        Bottom,
        TopAndBottom
    }
}
