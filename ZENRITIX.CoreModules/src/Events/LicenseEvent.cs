/*
 * Defines a publish/subscribe event whose arguments carry one LicenseChange value, assigned in the
 * constructor and read-only afterwards.
 */
using ZENRITIX.CoreModules.Services;
using System;

namespace ZENRITIX.CoreModules.Events
{    
    public class LicenseChangeEvent : ZENRITIX.Core.Events.PubSubEvent<LicenseEventArgs>
    {
    }

    public class LicenseEventArgs : EventArgs
    {
        public LicenseChange Change { get; private set; }
        public LicenseEventArgs(LicenseChange change)
        {
            Change = change;
        }
    }
}
