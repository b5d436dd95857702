/*
 * Types carried along connections; mixing Distance and Percentage yields Error.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public enum ConnectionDataType
    {
        Unknown = 0,
        Distance = 1,
        Percentage = 2,
        Error = 3,
    }
}
