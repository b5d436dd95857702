/*
 * Device states numbered implicitly, so Error is 0 and so is any default DeviceState.
 */
namespace Milabex.Devices.DeviceMessages
{
    public enum DeviceState
    {
        Error,
        NotConnected,
        Ready,
        Waiting,
        AquiringData,
        Calibrating,
        Position
    }
}
