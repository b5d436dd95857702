/*
 * A command with no payload that initialises the device; protobuf-net serializes just CommandId,
 * and the class fixes CommandType to InitialiseDevice.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class InitialiseDeviceCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.InitialiseDevice;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
