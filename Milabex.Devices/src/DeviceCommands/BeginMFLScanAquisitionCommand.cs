/*
 * A command with no payload that starts MFL scan acquisition; protobuf-net serializes only
 * CommandId, and CommandType is a constant of the class.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class BeginMFLScanAquisitionCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.BeginMFLScanAquisition;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }


    }
}
