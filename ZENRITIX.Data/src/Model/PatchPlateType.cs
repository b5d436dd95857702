/*
 * Names three patch plate shapes; numbering starts at 1, so zero matches none of them.
 */
namespace ZENRITIX.Data.Model
{
    public enum PatchPlateType
    {
        Rectangular = 1,
        Tombstone = 2,
        Bump = 3
    }
}
