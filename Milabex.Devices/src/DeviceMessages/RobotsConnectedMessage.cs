/*
 * Tells that the robots of the device are connected; it has no payload.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class RobotsConnectedMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.RobotsConnected;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
