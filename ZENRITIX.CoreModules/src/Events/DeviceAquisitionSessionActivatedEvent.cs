/*
 * Defines a publish/subscribe event whose arguments pair a session identifier with a device
 * specification, both assigned in the constructor and read-only to other code.
 */
using Milabex.Devices;
using ZENRITIX.Core.Events;
using System;

namespace ZENRITIX.CoreModules.Events
{
	public class DeviceEventArgs : EventArgs
	{
		public Guid SessionId { get; private set; }
		public DeviceSpecification DeviceSpecification { get; private set; }

		public DeviceEventArgs(Guid sessionId, DeviceSpecification deviceSpecification)
		{
			SessionId = sessionId;
			DeviceSpecification = deviceSpecification;
		}
	}

	public class DeviceAquisitionSessionActivatedEvent : PubSubEvent<DeviceEventArgs>
	{
	}
}
