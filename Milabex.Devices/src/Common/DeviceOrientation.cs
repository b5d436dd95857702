/*
 * The angles of the device, the payload of the orientation commands.
 */
namespace Milabex.Devices.Common
{
    using ProtoBuf;

    [ProtoContract]
    public class DeviceOrientation
    {
        [ProtoMember(1)]
        public float Yaw { get; set; }

        [ProtoMember(2)]
        public float Pitch { get; set; }

        [ProtoMember(3)]
        public float Roll { get; set; }
    }
}
