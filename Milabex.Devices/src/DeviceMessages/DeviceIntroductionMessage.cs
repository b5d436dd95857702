/*
 * The first message a device sends on a new session: its session id and its specification.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class DeviceIntroductionMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.DeviceIntroduction;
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
