/*
 * A device takes commands through ProcessCommand, which returns nothing, reports back through
 * OnDeviceMessage events, and describes itself through DeviceSpecification.
 */
using Milabex.Devices.DeviceCommands;
using Milabex.Devices.DeviceMessages;
using System;

namespace Milabex.Devices
{
    public interface IAquisitionDevice
    {
        void ProcessCommand(IDeviceCommand command);

        event EventHandler<DeviceMessageEventArgs> OnDeviceMessage;

        DeviceSpecification DeviceSpecification { get; }
    }
}
