/*
 * A numeric control for a double filter property, with a clamp range and a unit. Value writes the
 * property directly, while DisplayValue accepts typed text, parses it, clamps it to the range and
 * then sets Value. Value changes are published as intermediate events.
 */
using System;
using System.Reflection;

namespace ZENRITIX.Core.Graphics.Filters.Controls
{
    public class DoubleFilterControl : FilterControl
    {
        #region Constructors

        public DoubleFilterControl(Filter filter, PropertyInfo propertyInfo, string name, Double minimum, Double maximum, String unit)
            : base(filter, propertyInfo, name, "double")
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.unit = unit;
        }

        #endregion

        #region Unit

        private String unit = "";

        public String Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                if (this.unit != value)
                {
                    this.unit = value;
                    this.RaisePropertyChanged("Unit", false);
                }
            }
        }

        #endregion
        #region Value

        public double Value
        {
            get
            {
                return (double)this.PropertyInfo.GetValue(this.Filter, null);
            }
            // Both notifications carry the intermediate flag, so one Value set publishes two
            // filter-changed events. The final event comes from the ValueChangeComplete command.
            set
            {
                this.PropertyInfo.SetValue(this.Filter, value);
                displayValue = value.ToString();
                this.RaisePropertyChanged("Value", true);
                this.RaisePropertyChanged("DisplayValue", true);
                
            }
        }

        private String displayValue;

        public String DisplayValue
        {
            get
            {
                // The text is read back from the property, rounded to three decimals; for example,
                // 0.123456 shows as "0.123".
                return Math.Round((double) this.PropertyInfo.GetValue(this.Filter, null),3).ToString();
            }
            set
            {                
                // The comparison uses the last text stored, which is null before the first set.
                // Identical text therefore does nothing.
                if (displayValue != value)
                {
                    double val;
                    // Example with the range 0 to 1: "1.7" parses to 1.7, is clamped to 1 and
                    // written to Value. Text that does not parse leaves the property unchanged.
                    if (double.TryParse(value, out val))
                    {
                        if (val < this.minimum) { val = this.minimum; }
                        if (val > this.maximum) { val = this.maximum; }
                        Value = val;
                        displayValue = val.ToString();
                    }
                    // This is raised even when parsing fails, so the binding reads the rounded
                    // current value back into the box.
                    RaisePropertyChanged("DisplayValue", true);
                }
                
            }
        }
        

        #endregion
        #region Minimum

        private Double minimum = 0.0;

        public Double Minimum
        {
            get
            {
                return this.minimum;
            }
            set
            {
                if (this.minimum != value)
                {
                    this.minimum = value;
                    this.RaisePropertyChanged("Minimum", false);
                }
            }
        }

        #endregion
        #region Maximum

        private Double maximum = 1.0;

        public Double Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                if (this.maximum != value)
                {
                    this.maximum = value;
                    this.RaisePropertyChanged("Maximum", false);
                }
            }
        }

        #endregion
    }
}
