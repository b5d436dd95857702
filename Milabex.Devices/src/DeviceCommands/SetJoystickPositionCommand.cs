/*
 * Carries a joystick position to the device; protobuf-net writes CommandId as field 1 and Position
 * as field 2, while CommandType is fixed to SetJoystickPosition.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetJoystickPositionCommand : IDeviceCommand
    {
        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetJoystickPosition;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DeviceJoystickPosition Position { get; set; }
    }
}
