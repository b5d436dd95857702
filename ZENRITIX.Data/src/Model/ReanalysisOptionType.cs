/*
 * Three reanalysis options; JustThisScan is zero and so the default value.
 */
namespace ZENRITIX.Data.Model
{
    public enum ReanalysisOptionType
    {
        JustThisScan = 0,
        AllScansInGroup = 1,
        GroupScansInSelection = 2
    }
}
