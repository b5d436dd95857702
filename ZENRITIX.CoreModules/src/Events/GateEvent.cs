/*
 * Defines a publish/subscribe event whose arguments wrap a single GateInfo value, set once in the
 * constructor.
 */
using ZENRITIX.CoreModules.Controls.GateEditor;
using System;

namespace ZENRITIX.CoreModules.Events
{   
    public class GateEventArgs : EventArgs
    {
        public GateInfo GateInfo { get; private set; }        

        public GateEventArgs(GateInfo gateInfo)
        {
            GateInfo = gateInfo;
        }
    }
    
    public class GateModifiedEvent : ZENRITIX.Core.Events.PubSubEvent<GateEventArgs>
    {
    }
}
