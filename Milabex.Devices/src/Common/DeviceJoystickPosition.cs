/*
 * The deflection of a joystick on both axes, the payload of SetJoystickPositionCommand.
 */
namespace Milabex.Devices.Common
{
    using ProtoBuf;

    [ProtoContract]
    public class DeviceJoystickPosition
    {
        [ProtoMember(1)]
        public float X { get; set; }

        [ProtoMember(2)]
        public float Y { get; set; }
    }
}
