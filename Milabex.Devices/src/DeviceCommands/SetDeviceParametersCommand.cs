/*
 * The batch form of SetDeviceParameterCommand: a whole DeviceParameterGroup goes as protobuf field
 * 2 with the CommandId, under its own type value 101 rather than 100.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class SetDeviceParametersCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetDeviceParameters;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        /// <summary>
        /// The parameters to be set
        /// </summary>
        [ProtoMember(2)]
        public DeviceParameterGroup Parameters { get; set; }
    }
}
