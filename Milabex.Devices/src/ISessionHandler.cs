/*
 * The command-sending counterpart of ISessionClient: it sends commands for one session, raises
 * MessageReceived for incoming messages and DeviceParameterChanged for parameter changes, and
 * exposes that session's DeviceSpecification.
 */
namespace Milabex.Devices
{
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using Milabex.Devices.DeviceSpecificationMarkup;
    using System;

    /// <summary>
    /// Provides an abstraction for a specific session so all parts of the application know about 
    /// which device is currently selected
    /// </summary>
    public interface ISessionHandler
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        event EventHandler<DeviceParameterChangedEventArgs> DeviceParameterChanged;

        Guid SessionId { get; }

        DeviceSpecification DeviceSpecification { get; }

        void SendCommand(IDeviceCommand command);
    }
}
