using ZENRITIX.Core.Events;
using System;

namespace ZENRITIX.CoreModules.Events
{
    /// <summary>
    /// EventArgs for the selected object changed in the property editor (contains the new selection)
    /// </summary>
    public class PropertyEditorPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// the selected object
        /// </summary>
        public object TargetObject { get; private set; }

        /// <summary>
        /// the name of the changed property
        /// </summary>
        public string PropertyName { get; private set; }

        public PropertyEditorPropertyChangedEventArgs(object targetObject, string propertyName)
        {
            TargetObject = targetObject;
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// an event fired when the active Property Object changes
    /// </summary>
    public class PropertyEditorPropertyChangedEvent : PubSubEvent<PropertyEditorPropertyChangedEventArgs>
    {
    }
}
