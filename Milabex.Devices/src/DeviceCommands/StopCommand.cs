/*
 * A command with no payload that stops the device; only CommandId is serialized, and its type
 * value is 599.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class StopCommand : IDeviceCommand
    {
        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.Stop;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
