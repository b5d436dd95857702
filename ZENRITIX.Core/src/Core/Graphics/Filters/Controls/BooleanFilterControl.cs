/*
 * A check-box style control that reads and writes a bool filter property through reflection.
 */
using System.Reflection;

namespace ZENRITIX.Core.Graphics.Filters.Controls
{
    public class BooleanFilterControl : FilterControl
    {
        #region Constructors
        
        public BooleanFilterControl(Filter filter, PropertyInfo propertyInfo, string name)
            : base(filter, propertyInfo, name, "boolean")
        {

        }
        
        #endregion        

        #region Value

        public bool Value
        {
            get
            {
                return (bool)this.PropertyInfo.GetValue(this.Filter, null);
            }
            // Every write, even one of the same value, publishes a final, non-intermediate
            // filter-changed event.
            set
            {
                this.PropertyInfo.SetValue(this.Filter, value);
                this.RaisePropertyChanged("Value", false);
            }
        }

        #endregion
    }
}
