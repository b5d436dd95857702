/*
 * A device's answer to one command: CommandId echoes the command's id, Success tells the outcome
 * and DeviceErrorType why it failed.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class DeviceCommandResponseMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.DeviceCommandResponse;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public bool Success { get; set; }

        [ProtoMember(3)]
        public DeviceErrorType DeviceErrorType { get; set; }
    }
}
