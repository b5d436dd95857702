/*
 * Sets one device parameter; protobuf-net writes CommandId as field 1 and the DeviceParameter as
 * field 2, so DeviceParameter itself must be serializable by protobuf-net.
 */
namespace Milabex.Devices.DeviceCommands
{
    using ProtoBuf;
    using System;

    [ProtoContract]
    public class SetDeviceParameterCommand : IDeviceCommand
    {

        public DeviceCommandType CommandType
        {
            get
            {
                return DeviceCommandType.SetDeviceParameter;
            }
        }

        [ProtoMember(1)]
        public Guid CommandId { get; set; }
        /// <summary>
        /// Parameter to be set
        /// </summary>
        [ProtoMember(2)]
        public DeviceParameter DeviceParameter { get; set; }
    }
}
