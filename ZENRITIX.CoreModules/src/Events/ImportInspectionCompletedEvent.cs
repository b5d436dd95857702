/*
 * Defines a publish/subscribe event carrying a single Inspection in its arguments; the constructor
 * assigns the value, and it has no public setter.
 */
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.EF;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class ImportInspectionCompletedEventArgs : EventArgs
    {
        public Inspection Inspection { get; private set; }

        public ImportInspectionCompletedEventArgs(Inspection inspection)
        {
            Inspection = inspection;
        }
    }

    public class ImportInspectionCompletedEvent : ZENRITIX.Core.Events.PubSubEvent<ImportInspectionCompletedEventArgs>
    {
    }
}
