/*
 * Reports where the device is and how it is turned.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class DeviceLocationMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.DeviceLocation;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DevicePosition Position { get; set; }

        [ProtoMember(3)]
        public DeviceOrientation Orientation { get; set; }
    }
}
