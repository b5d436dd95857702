/*
 * Reasons a device operation can fail; the values are implicit and start at 0 with
 * CommandResponseTimeout.
 */
namespace Milabex.Devices.DeviceMessages
{
    public enum DeviceErrorType
    {
        CommandResponseTimeout,
        CommandCancelled,
        TransportFailure,
        InvalidCommandParameter,
        InvalidDeviceParameter,
        Unknown
    }
}
