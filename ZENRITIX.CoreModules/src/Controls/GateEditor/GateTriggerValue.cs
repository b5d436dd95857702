/*
 * Gate position used as a trigger value; 255 means none.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public enum GateTriggerValue
    {
        StartPosition = 0,
        FlankPosition = 1,
        PeakPosition = 2,
        None = 255,
    }
}
