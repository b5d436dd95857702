/*
 * Two script kinds; Layout is zero and so the default value.
 */
namespace ZENRITIX.Data.Model
{
    public enum ScriptType
    {
        Layout = 0,
        InspectionArea = 1
    }
}
