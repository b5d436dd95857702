/*
 * Defines a publish/subscribe event whose arguments carry one ImportResult, fixed at construction
 * and read-only to subscribers.
 */
using ZENRITIX.CoreModules.Services;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class ImportCompletedEventArgs : EventArgs
    {
        public ImportResult Result { get; private set; }

        public ImportCompletedEventArgs(ImportResult result)
        {
            Result = result;
        }
    }

    public class ImportCompletedEvent : ZENRITIX.Core.Events.PubSubEvent<ImportCompletedEventArgs>
    {
    }
}
