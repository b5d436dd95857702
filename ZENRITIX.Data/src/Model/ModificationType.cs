/*
 * How a value is changed: added, subtracted or set, numbered 1 to 3.
 */
namespace ZENRITIX.Data.Model
{
    public enum ModificationType
    {
        Add = 1,
        Subtract = 2,
        Set = 3
    }
}
