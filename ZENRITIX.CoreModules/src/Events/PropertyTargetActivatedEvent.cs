using Milabex.WPF.Core;
using ZENRITIX.Core.Events;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class PropertyTargetActivatedEventArgs : EventArgs
    {
        public Milabex.WPF.Core.IHasProperties PropertyTarget { get; private set; }

        public PropertyTargetActivatedEventArgs(Milabex.WPF.Core.IHasProperties propertyTarget)
        {
            PropertyTarget = propertyTarget;
        }
    }

    public class PropertyTargetActivatedEvent: PubSubEvent<PropertyTargetActivatedEventArgs>
    {

    }
}
