/*
 * Holds only a CommandType as protobuf field 1, the value IMessageSerializer.DeserializeCommand
 * takes to choose the command type.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;

    [ProtoContract]
    public class DeviceCommandHeader 
    {

        [ProtoMember(1)]
        public DeviceCommandType CommandType { get; set; }
    }
}
