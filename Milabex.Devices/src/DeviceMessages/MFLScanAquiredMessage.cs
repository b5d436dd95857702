/*
 * Carries the data of one acquired MFL scan as the device sends it.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class MFLScanAquiredMessage : IDeviceMessage
    {
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.MFLScanAquired;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }
    }
}
