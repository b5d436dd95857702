/*
 * Defines a publish/subscribe event whose arguments hold an Inspection and a Layout together, both
 * supplied to the constructor and exposed only through public getters.
 */
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.EF;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class ImportStartedEventArgs : EventArgs
    {
        public Inspection Inspection { get; private set; }
        public Layout Layout { get; private set; }

        public ImportStartedEventArgs(Inspection inspection, Layout layout)
        {
            Inspection = inspection;
            Layout = layout;
        }
    }

    public class ImportStartedEvent : ZENRITIX.Core.Events.PubSubEvent<ImportStartedEventArgs>
    {
    }
}
