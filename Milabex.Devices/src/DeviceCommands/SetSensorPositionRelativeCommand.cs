/*
 * A protobuf contract type for a relative sensor position command, with no members.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using SharpDX;

    [ProtoContract]
    public class SetSensorPositionRelativeCommand
    {
        
    }
}
