/*
 * Defines three publish/subscribe events for a selection being modified, created or having its
 * bounds changed. All three share one argument class that carries just the Selection, so a
 * subscriber tells the cases apart only by which event it subscribed to.
 */
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.Data.EF;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.Events
{   
    public class SelectionEventArgs : EventArgs
    {
        public Selection Selection { get; private set; }

        public SelectionEventArgs(Selection selection)
        {
            Selection = selection;            
        }
    }
   
    public class SelectionModifiedEvent : ZENRITIX.Core.Events.PubSubEvent<SelectionEventArgs>
    {
    }
    
    public class SelectionCreatedEvent : ZENRITIX.Core.Events.PubSubEvent<SelectionEventArgs>
    {
    }
    
    public class SelectionBoundsChangedEvent : ZENRITIX.Core.Events.PubSubEvent<SelectionEventArgs>
    {
    }
}
