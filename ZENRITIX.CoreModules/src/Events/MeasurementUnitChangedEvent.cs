/*
 * Defines a publish/subscribe event whose arguments pair a measurement unit with a measurement
 * host, both set in the constructor and read-only to other code.
 */
using Milabex.Core;
using ZENRITIX.Core.Events;
using System;

namespace ZENRITIX.CoreModules.Events
{
	public class MeasurementUnitEventArgs : EventArgs
	{
		public MeasurementUnit MeasurementUnit { get; private set; }
        public Milabex.IMeasurementHost Host { get; private set; }

		public MeasurementUnitEventArgs(Milabex.IMeasurementHost host, MeasurementUnit measurementUnit)
		{
            Host = host;
			MeasurementUnit = measurementUnit;
		}
	}

	public class MeasurementUnitChangedEvent : PubSubEvent<MeasurementUnitEventArgs>
	{
	}

}
