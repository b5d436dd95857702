/*
 * A device message exposes its kind and, read only, the CommandId it relates to.
 */
namespace Milabex.Devices.DeviceMessages
{
    using System;

    public interface IDeviceMessage
    {
        Guid CommandId
        {
            get;
        }

        DeviceMessageType MessageType
        {
            get;
        }
    }
}
