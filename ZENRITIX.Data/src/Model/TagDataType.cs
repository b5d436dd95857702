/*
 * Tag value types numbered 1 to 5, with Unknown set apart at 100.
 */
namespace ZENRITIX.Data.Model
{
    public enum TagDataType
    {
        Integer = 1,
        Double = 2,
        String = 3,
        DateTime = 4,
        LongString = 5,
        Unknown = 100
    }
}
