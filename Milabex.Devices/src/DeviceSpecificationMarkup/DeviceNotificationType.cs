namespace Milabex.Devices.DeviceSpecificationMarkup
{
    using ProtoBuf;

    /// <summary>
    /// Used to control when a device is notified of a property change
    /// </summary>
    [ProtoContract]
    public enum DeviceNotificationType
    {
        /// <summary>
        /// Effective immediately when <see cref="DeviceParameter.Value"/> has been assigned a new value e.g. for storage of current channel number
        /// </summary>
        Immediate,
        /// <summary>
        /// Only when <see cref="DeviceParameter.ApplyToDevice"/> has been called e.g. set the gain for the current channel only
        /// </summary>
        Deferred
    }
}
