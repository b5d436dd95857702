/*
 * Event data that pairs a received command with the session it arrived on; the constructor sets
 * both values once, and only this class can change them.
 */
namespace Milabex.Devices.DeviceCommands
{
    using System;

    public class DeviceCommandReceivedEventArgs : EventArgs
    {
        public Guid SessionId
        {
            get;
            private set;
        }

        public IDeviceCommand Command
        {
            get;
            private set;
        }

        public DeviceCommandReceivedEventArgs(Guid sessionId, IDeviceCommand command)
        {
            this.SessionId = sessionId;
            this.Command = command;
        }
    }
}
