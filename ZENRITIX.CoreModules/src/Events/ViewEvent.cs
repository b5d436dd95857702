using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.EF;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class ViewEventArgs : EventArgs
    {
        public View View { get; private set; }

        public ViewEventArgs(View view)
        {
            View = view;            
        }
    }
    
    /// <summary>
	/// Indicates that a view has been removed.
	/// </summary>
	public class ViewRemovedEvent : ZENRITIX.Core.Events.PubSubEvent<ViewEventArgs>
    {
    }
}
