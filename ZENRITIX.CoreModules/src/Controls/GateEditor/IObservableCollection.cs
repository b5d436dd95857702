using System.Collections.Generic;
using System.Collections.Specialized;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// Defines a list that notifies about changes of its items
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChangedEx, INotifyCollectionChanged
    {
        /// <summary>
        /// Adds the given items.
        /// </summary>
        /// <param name="items">The items.</param>
        void AddRange(IEnumerable<T> items);

        /// <summary>
        /// Removes the given items.
        /// </summary>
        /// <param name="items">The items.</param>
        void RemoveRange(IEnumerable<T> items);
    }
}
