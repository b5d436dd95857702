/*
 * Moves the device by the offset held in DeltaPosition, protobuf field 2 next to the CommandId in
 * field 1; CommandType is always SetDevicePositionRelative.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetDevicePositionRelativeCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetDevicePositionRelative;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DevicePosition DeltaPosition { get; set; }
    }
}
