/*
 * Layer with a name and visibility and lock flags; each setter passes the property expression and
 * its backing field to ViewModelBase's Set instead of assigning the field directly.
 */
using Milabex.WPF.Core;

namespace ZENRITIX.Data.Model
{
    public class LayerState : ViewModelBase
    {
        string name;
        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        bool visible;
        public bool Visible
        {
            get { return visible; }
            set { Set(() => Visible, ref visible, value); }
        }

        bool locked;
        public bool Locked
        {
            get { return locked; }
            set { Set(() => Locked, ref locked, value); }
        }
    }
}
