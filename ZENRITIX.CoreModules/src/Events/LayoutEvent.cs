using ZENRITIX.CoreModules.Services;
using ZENRITIX.Core.Events;
using ZENRITIX.Data.EF;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class LayoutEventArgs : EventArgs
    {
        public Layout Layout { get; private set; }

        public LayoutEventArgs(Layout layout)
        {
            Layout = layout;
        }
    }

    public class LayoutViewEventArgs : EventArgs
    {
        public Layout Layout { get; private set; }
        public View View { get; private set; }

        public LayoutViewEventArgs(Layout layout, View view)
        {
            Layout = layout;            
            View = view;
        }
    }

    public class LayoutSettingChangedEventArgs: EventArgs
    {
        public Layout Layout { get; private set; }
        public string PropertyName { get; private set; }

        public LayoutSettingChangedEventArgs(Layout layout, string propertyName)
        {
            Layout = layout;
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Contains the layout and view trees to append to the tree.
    /// </summary>
    public class LayoutViewsModifiedEvent : PubSubEvent<LayoutViewEventArgs>
    {
    }

    /// <summary>
	/// Indicates that a layout, and all its views, has been removed.
	/// </summary>
	public class LayoutRemovedEvent : PubSubEvent<LayoutEventArgs>
    {
    }

    /// <summary>
	/// Indicates that a layout has been modified.
	/// </summary>
	public class LayoutModifiedEvent : PubSubEvent<LayoutEventArgs>
    {
    }

    public class LayoutViewSelectedEvent : PubSubEvent<LayoutViewEventArgs>
    {
    }

    public class LayoutSettingChangedEvent : PubSubEvent<LayoutSettingChangedEventArgs>
    {
    }
}
