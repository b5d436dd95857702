/*
 * Published by DeviceManager when a device session starts: the session id and the device's
 * specification.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class DeviceConnectedMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.DeviceConnected;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public Guid SessionId { get; set; }

        [ProtoMember(3)]
        public DeviceSpecification DeviceSpecification { get; set; }
    }
}
