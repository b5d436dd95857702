/*
 * Carries an orientation relative to the device's current one; CommandId and Orientation are
 * tagged as protobuf fields 1 and 2, and CommandType is fixed.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetDeviceOrientationRelativeCommand : IDeviceCommand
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
        public DeviceOrientation Orientation { get; set; }
    }
}
