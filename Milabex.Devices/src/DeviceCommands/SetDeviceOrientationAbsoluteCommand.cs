/*
 * Gives the device a target orientation in absolute terms; CommandId and Orientation are protobuf
 * fields 1 and 2, and CommandType is always SetDeviceOrientationAbsolute.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetDeviceOrientationAbsoluteCommand : IDeviceCommand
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
        public DeviceOrientation Orientation { get; set; }
    }
}
