/*
 * A command with no payload that ends A-scan acquisition; its type is 201, next to Begin's 200,
 * and only CommandId is serialized.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class EndAScanAquisitionCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.EndAScanAquisition;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
