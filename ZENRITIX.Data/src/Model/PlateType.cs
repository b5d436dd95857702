/*
 * Four plate kinds numbered from 1; the default zero names none of them.
 */
namespace ZENRITIX.Data.Model
{
    public enum PlateType
    {
        Rectangular = 1,
        Annular = 2,
        Sketch = 3,
        Track = 4
    }
}
