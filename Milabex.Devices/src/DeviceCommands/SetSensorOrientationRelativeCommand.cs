/*
 * Carries a sensor offset as a SharpDX Vector3 in protobuf field 2, next to CommandId in field 1;
 * CommandType is computed by the class.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using SharpDX;
    using System;

    [ProtoContract]
    public class SetSensorOrientationRelativeCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetDeviceOrientationRelative;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public Vector3 Position { get; set; }

    }
}
