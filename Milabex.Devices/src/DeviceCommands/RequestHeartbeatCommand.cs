/*
 * A command with no payload that checks whether the device is alive; protobuf-net writes only
 * CommandId, which IDeviceMessage.CommandId can echo.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class RequestHeartbeatCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.RequestHeartbeat;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
