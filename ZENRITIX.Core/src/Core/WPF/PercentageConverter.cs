/*
 * Converts a bound number by multiplying it by a scale taken from the converter parameter, and
 * divides the value by the parameter on the way back.
 */
using System;
using System.Windows.Data;

namespace ZENRITIX.Core.WPF
{
    public class PercentageConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double v = System.Convert.ToDouble(value, culture.NumberFormat);
            double scale;

            // A parameter written in XAML arrives as a string and is parsed with the culture's
            // number format; otherwise it must already be a boxed double, or the cast throws.
            if (parameter is string)
            {
                scale = double.Parse(parameter as string, culture.NumberFormat);
            }
            else
            {
                scale = (double)parameter;
            }

            // For example, a value of 0.5 with the parameter "200" returns 100.
            return v * scale;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double v = System.Convert.ToDouble(value, culture.NumberFormat);
            // This direction only accepts a string parameter; for example, value 4 with "100"
            // returns 0.04.
            double scale = double.Parse(parameter as string, culture.NumberFormat);

            return v / scale;
        }

        #endregion IValueConverter Members
    }
}
