/*
 * A command with no payload that starts A-scan acquisition; protobuf-net serializes only
 * CommandId, and CommandType is a constant.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class BeginAScanAquisitionCommand : IDeviceCommand
    {
        
        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.BeginAScanAquisition;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        
    }
}
