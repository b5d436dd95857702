/*
 * Exception type DeviceManager throws when a heartbeat is started a second time for a session.
 */
using System;

namespace Milabex.Devices
{
    public class DeviceManagerException : Exception
    {
        public DeviceManagerException(string message) : base(message)
        { }
    }
}
