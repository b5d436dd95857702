/*
 * A command with no payload that ends MFL scan acquisition; its type is 301, next to Begin's 300,
 * and only CommandId is serialized.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class EndMFLScanAquisitionCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.EndMFLScanAquisition;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
