/*
 * A command with no payload that resets the device; protobuf-net serializes only CommandId, and
 * CommandType is fixed to ResetDevice.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class ResetDeviceCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.ResetDevice;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
