using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace Milabex.WPF.PropertyGrid
{
    /// <summary>
    /// A property editor for a colour (Color or Color?): a swatch of the colour beside its "#AARRGGBB" text.
    /// </summary>
    public class ColorPickerTypeEditor : PropertyEditor
    {
        public ColorPickerTypeEditor()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));

            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(DockPanel.DockProperty, Dock.Left);
            swatch.SetValue(FrameworkElement.WidthProperty, 16.0);
            swatch.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new Binding("Value") { Converter = new ColorToBrushConverter() });
            panel.AppendChild(swatch);

            var text = new FrameworkElementFactory(typeof(TextBox));
            text.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            panel.AppendChild(text);

            ValueTemplate = new DataTemplate { VisualTree = panel };
        }

        private class ColorToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is Color ? new SolidColorBrush((Color)value) : null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
