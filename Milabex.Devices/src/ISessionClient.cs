/*
 * Connects to an address, raises CommandReceived for each incoming command, sends messages back,
 * and is identified by SessionId.
 */
namespace Milabex.Devices
{
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using System;

    public interface ISessionClient
    {
        event EventHandler<DeviceCommandReceivedEventArgs> CommandReceived;

        void Connect(string address);

        void SendMessage(IDeviceMessage deviceMessage);

        Guid SessionId { get; }
    }
}
