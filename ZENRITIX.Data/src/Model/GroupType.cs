/*
 * Group kinds, plate and annular ring, numbered explicitly from 1.
 */
namespace ZENRITIX.Data.Model
{
    public enum GroupType
    {
        Plate = 1,
        AnnularRing = 2
    }
}
