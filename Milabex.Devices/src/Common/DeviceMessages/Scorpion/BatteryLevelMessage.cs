/*
 * Reports the charge of one battery, tagged with a command id, and its MessageType is always
 * BatteryLevel.
 */
namespace Milabex.Devices.Common.DeviceMessages.Scorpion
{
    using ProtoBuf;
    using Milabex.Devices.DeviceMessages;
    using System;

    /// <summary>
    /// This message reports the level and time remaining for a specific battery system
    /// </summary>
    [ProtoContract]
    public class BatteryLevelMessage
    {
        
        public DeviceMessageType MessageType
        {
            get
            {
                return DeviceMessageType.BatteryLevel;
            }
        }

        /// <summary>
        /// This is the only member with a ProtoMember tag, so protobuf-net writes CommandId alone
        /// and leaves BatteryId, BatteryLevel and TimeRemaining out of the serialized form.
        /// </summary>
        [ProtoMember(1)]
        public Guid CommandId { get; set; }

        
        /// <summary>
        /// The identifier for the individual battery
        /// </summary>
        public string BatteryId { get; set; }

        /// <summary>
        /// The level of the individual battery as a percentage
        /// </summary>
        public double BatteryLevel { get; set; }

        /// <summary>
        /// The estimated time remaining capacity of the battery
        /// </summary>
        public double TimeRemaining { get; set; }


    }
}
