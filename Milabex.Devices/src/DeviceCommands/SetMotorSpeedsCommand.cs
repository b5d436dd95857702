/*
 * Carries motor speeds to the device; protobuf-net writes CommandId as field 1 and MotorSpeeds as
 * field 2, while CommandType is fixed to SetMotorSpeeds.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using Milabex.Devices.Common;
    using System;

    [ProtoContract]
    public class SetMotorSpeedsCommand : IDeviceCommand
    {
        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetMotorSpeeds;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        [ProtoMember(2)]
        public DeviceMotorSpeeds MotorSpeeds { get; set; }
    }
}
