using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// An observable collection of the gate graph whose notifications can be switched off.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        public BindableCollection()
        {
            IsNotifying = true;
        }

        public bool IsNotifying { get; set; }

        public void NotifyOfPropertyChange(string propertyName)
        {
            if (IsNotifying)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Refresh()
        {
            NotifyOfPropertyChange("Count");
            NotifyOfPropertyChange("Item[]");
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items)
        {
            bool previous = IsNotifying;
            IsNotifying = false;
            foreach (T item in items)
            {
                Add(item);
            }
            IsNotifying = previous;
            Refresh();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            bool previous = IsNotifying;
            IsNotifying = false;
            foreach (T item in new List<T>(items))
            {
                Remove(item);
            }
            IsNotifying = previous;
            Refresh();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
