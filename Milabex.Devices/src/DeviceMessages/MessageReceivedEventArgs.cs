/*
 * Event data for a message that arrived on a session.
 */
namespace Milabex.Devices.DeviceMessages
{
    using System;

    public class MessageReceivedEventArgs : EventArgs
    {
        public Guid SessionId { get; private set; }

        public IDeviceMessage Message { get; private set; }

        public MessageReceivedEventArgs(Guid sessionId, IDeviceMessage message)
        {
            this.SessionId = sessionId;
            this.Message = message;
        }
    }
}
