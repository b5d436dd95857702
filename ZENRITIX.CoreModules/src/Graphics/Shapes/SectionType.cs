/*
 * Kinds of layout section (BScan.Type): a profile drawn along the section line, or a B-scan stack
 * built from the A-scans under it. The values are those stored in BScan.Type (BScanType.Profile = 1,
 * BScanType.Amplitude = 2) and read by the report builder (1 = profile, 2 = B-scan).
 */
namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public enum SectionType
    {
        BScanProfileItem = 1,
        BScanStack = 2
    }

    /// <summary>
    /// The same kinds as constants, for switches on the stored integer.
    /// </summary>
    public static class SectionTypes
    {
        public const int OUTLINE = (int)SectionType.BScanProfileItem;
        public const int BSCAN = (int)SectionType.BScanStack;
    }
}
