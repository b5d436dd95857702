/*
 * Tag groups numbered 1 to 8, then Diconde at 10; no member uses 0 or 9.
 */
namespace ZENRITIX.Data.Model
{
    public enum TagGroup
    {
        System = 1,
        User = 2,
        FileProperties = 3,
        Scan = 4,
        General = 5,
        ScanProcess = 6,
        Information = 7,
        Asset = 8,
        Diconde = 10
    }
}
