/*
 * Defines a publish/subscribe event carrying one Inspection, assigned in the constructor and not
 * settable by subscribers.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Core.Events;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class ExportInspectionStartedEventArgs : EventArgs
    {
        public Inspection Inspection { get; private set; }

        public ExportInspectionStartedEventArgs(Inspection inspection)
        {
            Inspection = inspection;
        }
    }

    public class ExportInspectionStartedEvent : PubSubEvent<ExportInspectionStartedEventArgs>
    {
    }
}
