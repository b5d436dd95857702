/*
 * Reports the device's new state.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class DeviceStateChangedMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.DeviceStateChanged;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DeviceState State { get; set; }
    }
}
