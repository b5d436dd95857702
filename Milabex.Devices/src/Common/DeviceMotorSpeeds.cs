/*
 * One speed for each motor of the device, the payload of SetMotorSpeedsCommand.
 */
namespace Milabex.Devices.Common
{
    using ProtoBuf;

    [ProtoContract]
    public class DeviceMotorSpeeds
    {
        [ProtoMember(1)]
        public float[] Speeds { get; set; }
    }
}
