/*
 * Answers RequestControlGroupState with the device's controls and their values.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class DeviceControlGroupStateMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.DeviceControlGroupState;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DeviceControlGroup ControlGroup { get; set; }
    }
}
