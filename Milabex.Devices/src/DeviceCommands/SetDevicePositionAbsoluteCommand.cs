/*
 * Moves the device to an absolute position; protobuf-net writes CommandId as field 1 and Position
 * as field 2, and CommandType is always SetDevicePositionAbsolute.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetDevicePositionAbsoluteCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetDevicePositionAbsolute;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DevicePosition Position { get; set; }
    }
}
