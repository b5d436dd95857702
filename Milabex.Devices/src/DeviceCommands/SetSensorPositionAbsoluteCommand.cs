/*
 * A protobuf contract type for an absolute sensor position command, with no members.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using SharpDX;

    [ProtoContract]
    public class SetSensorPositionAbsoluteCommand
    {

        
    }
}
