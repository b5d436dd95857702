/*
 * Event data for a message that a device raises for its host to send on.
 */
namespace Milabex.Devices.DeviceMessages
{
    using System;

    public class DeviceMessageEventArgs : EventArgs
    {
        public IDeviceMessage DeviceMessage { get; private set; }

        public DeviceMessageEventArgs(IDeviceMessage deviceMessage)
        {
            this.DeviceMessage = deviceMessage;
        }
    }
}
