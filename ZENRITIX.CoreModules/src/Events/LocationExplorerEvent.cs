/*
 * Defines a publish/subscribe event carrying a sequence of Scan objects; the constructor stores
 * the reference as given, without enumerating it.
 */
using ZENRITIX.Data.EF;
using System;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Events
{
    public class LocationExplorerEventArgs : EventArgs
    {
        public IEnumerable<Scan> Scans { get; private set; }

        public LocationExplorerEventArgs(IEnumerable<Scan> scans)
        {
            Scans = scans;
        }
    }

    public class LocationExplorerSelectionModifiedEvent : ZENRITIX.Core.Events.PubSubEvent<LocationExplorerEventArgs>
    {
    }
}
