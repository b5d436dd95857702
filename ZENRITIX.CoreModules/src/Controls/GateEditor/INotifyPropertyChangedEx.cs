using System.ComponentModel;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// Extends INotifyPropertyChanged with notification control
    /// </summary>
    public interface INotifyPropertyChangedEx : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether change notifications are raised.
        /// </summary>
        bool IsNotifying { get; set; }

        /// <summary>
        /// Raises a change notification for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        void NotifyOfPropertyChange(string propertyName);

        /// <summary>
        /// Raises a change notification for all properties.
        /// </summary>
        void Refresh();
    }
}
