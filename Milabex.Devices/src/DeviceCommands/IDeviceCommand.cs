/*
 * A command exposes a fixed CommandType and a settable CommandId that replies can echo.
 */
using System;

namespace Milabex.Devices.DeviceCommands
{
    public interface IDeviceCommand
    {
        DeviceCommandType CommandType
        {
            get;
        }

        Guid CommandId
        {
            get;
            set;
        }
    }
}
