/*
 * Implicit values 0 to 4 in the listed order; DeviceParameterCustomType.GetParameterType maps them
 * to bool, byte, int, double and string.
 */
namespace Milabex.Devices
{
    using ProtoBuf;
    using System;

    /// <summary>
    /// Parameter type and units
    /// </summary>
    [ProtoContract]
    public enum DeviceParameterType
    {
        Boolean,
        Byte,
        Integer,
        Double,
        String
    }
}
