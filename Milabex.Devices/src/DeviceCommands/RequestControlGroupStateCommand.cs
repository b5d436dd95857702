/*
 * A command with no payload that requests the control group state; only CommandId is serialized,
 * and reply messages can echo it.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class RequestControlGroupStateCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.RequestControlGroupState;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
    }
}
