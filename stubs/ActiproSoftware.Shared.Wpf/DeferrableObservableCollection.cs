// Stand-in for Actipro's DeferrableObservableCollection (shared WPF library): a plain observable collection.
using System.Collections.ObjectModel;

namespace ActiproSoftware.Windows
{
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
    }
}
