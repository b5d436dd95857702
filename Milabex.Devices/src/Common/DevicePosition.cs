/*
 * A point in the device's space, the payload of the position commands; the scripting facades
 * build paths from it.
 */
namespace Milabex.Devices.Common
{
    using ProtoBuf;

    [ProtoContract]
    public class DevicePosition
    {
        [ProtoMember(1)]
        public float X { get; set; }

        [ProtoMember(2)]
        public float Y { get; set; }

        [ProtoMember(3)]
        public float Z { get; set; }

        public DevicePosition()
        {
        }

        public DevicePosition(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
