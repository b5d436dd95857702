/*
 * Carries a sensor target as a DevicePosition; protobuf-net writes CommandId as field 1 and
 * Position as field 2, and CommandType is computed and never serialized.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetSensorOrientationAbsoluteCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetDeviceOrientationAbsolute;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DevicePosition Position { get; set; }
    }
}
