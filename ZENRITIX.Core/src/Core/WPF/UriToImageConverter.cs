/*
 * One-way binding converter that loads a Uri into a BitmapImage, returning null for null or
 * unsupported values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

using System.Dynamic;

namespace ZENRITIX.Core.WPF{
    public class UriToImageConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null)
                return null;

            // A string is turned into a Uri and then loaded as an image below; a relative or
            // malformed string makes the Uri constructor throw.
            if (value is string)
                value = new System.Uri((string)value);
            if (value is System.Uri) {
                Uri uri = (Uri)value;

                // IgnoreImageCache makes each conversion read the image again instead of reusing a
                // cached copy.
                BitmapImage bi = new BitmapImage() {
                    CacheOption = BitmapCacheOption.None,
                    CreateOptions = BitmapCreateOptions.IgnoreImageCache
                };
                bi.BeginInit();
                bi.UriSource = uri;
                bi.EndInit();

                return bi;
            }
            else
                return null;

        }

        /// <summary>
        /// Throws, so only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
