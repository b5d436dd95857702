/*
 * Goes before every message on a session and holds its MessageType as protobuf field 1, the value
 * IMessageSerializer.DeserializeMessage takes to choose the message type.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;

    [ProtoContract]
    public class DeviceMessageHeader
    {
        [ProtoMember(1)]
        public DeviceMessageType MessageType { get; set; }
    }
}
