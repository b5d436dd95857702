// Stand-in for Actipro's PropertyGrid control (PropertyGrid WPF library): lists the browsable properties of
// the selected object by category, edits them (text, check box, enum list or the property's own editor
// template) and raises PropertyValueChanged after each change.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/propgrid", "ActiproSoftware.Windows.Controls.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/propgrid", "ActiproSoftware.Windows.Controls.PropertyGrid.Editors")]

namespace ActiproSoftware.Windows.Controls.PropertyGrid
{
    public delegate void PropertyDataAccessorChangedRoutedEventHandler(object sender, PropertyDataAccessorChangedRoutedEventArgs e);

    public class PropertyDataAccessorChangedRoutedEventArgs : RoutedEventArgs
    {
        public PropertyDataAccessorChangedRoutedEventArgs(RoutedEvent routedEvent, IPropertyDataAccessor propertyDataAccessor)
            : base(routedEvent)
        {
            PropertyDataAccessor = propertyDataAccessor;
        }

        public IPropertyDataAccessor PropertyDataAccessor { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((PropertyDataAccessorChangedRoutedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(object), typeof(PropertyGrid),
            new FrameworkPropertyMetadata(null, (d, e) => ((PropertyGrid)d).Rebuild()));

        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent(
            "PropertyValueChanged", RoutingStrategy.Bubble, typeof(PropertyDataAccessorChangedRoutedEventHandler), typeof(PropertyGrid));

        private readonly List<PropertyDescriptorDataAccessor> rows = new List<PropertyDescriptorDataAccessor>();

        public PropertyGrid()
        {
            Rebuild();
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public event PropertyDataAccessorChangedRoutedEventHandler PropertyValueChanged
        {
            add { AddHandler(PropertyValueChangedEvent, value); }
            remove { RemoveHandler(PropertyValueChangedEvent, value); }
        }

        private void OnRowChanged(PropertyDescriptorDataAccessor row)
        {
            RaiseEvent(new PropertyDataAccessorChangedRoutedEventArgs(PropertyValueChangedEvent, row));
        }

        private void Rebuild()
        {
            foreach (var row in rows)
                row.Detach();
            rows.Clear();

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            object selected = SelectedObject;
            if (selected != null)
            {
                var descriptors = TypeDescriptor.GetProperties(selected, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>();
                foreach (var category in descriptors.GroupBy(p => p.Category ?? string.Empty).OrderBy(g => g.Key, StringComparer.CurrentCulture))
                {
                    AddRow(grid, new TextBlock
                    {
                        Text = category.Key,
                        FontWeight = FontWeights.Bold,
                        Padding = new Thickness(2),
                        Background = SystemColors.ControlBrush
                    }, null);
                    foreach (var descriptor in category.OrderBy(p => p.DisplayName, StringComparer.CurrentCulture))
                    {
                        var row = new PropertyDescriptorDataAccessor(selected, descriptor, OnRowChanged);
                        rows.Add(row);
                        var label = new TextBlock { Text = row.DisplayName, Margin = new Thickness(8, 2, 2, 2), ToolTip = string.IsNullOrEmpty(row.Description) ? null : row.Description };
                        AddRow(grid, label, CreateValueElement(row, descriptor));
                    }
                }
            }
            Content = new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private static void AddRow(Grid grid, FrameworkElement label, FrameworkElement value)
        {
            int index = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(label, index);
            if (value == null)
                Grid.SetColumnSpan(label, 2);
            grid.Children.Add(label);
            if (value != null)
            {
                Grid.SetRow(value, index);
                Grid.SetColumn(value, 1);
                value.Margin = new Thickness(2);
                grid.Children.Add(value);
            }
        }

        private static FrameworkElement CreateValueElement(PropertyDescriptorDataAccessor row, PropertyDescriptor descriptor)
        {
            var editor = descriptor.GetEditor(typeof(PropertyEditor)) as PropertyEditor;
            if (editor?.ValueTemplate != null)
                return new ContentPresenter { Content = row, ContentTemplate = editor.ValueTemplate };

            Type type = Nullable.GetUnderlyingType(row.ValueType) ?? row.ValueType;
            BindingMode mode = row.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay;
            if (type == typeof(bool))
            {
                var check = new CheckBox { IsEnabled = !row.IsReadOnly, VerticalAlignment = VerticalAlignment.Center };
                check.SetBinding(CheckBox.IsCheckedProperty, new Binding("Value") { Source = row, Mode = mode });
                return check;
            }
            if (type.IsEnum)
            {
                var combo = new ComboBox { IsEnabled = !row.IsReadOnly, ItemsSource = Enum.GetValues(type) };
                combo.SetBinding(ComboBox.SelectedItemProperty, new Binding("Value") { Source = row, Mode = mode });
                return combo;
            }
            var text = new TextBox { IsReadOnly = row.IsReadOnly };
            text.SetBinding(TextBox.TextProperty, new Binding("ValueText")
            {
                Source = row,
                Mode = mode,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                ValidatesOnExceptions = true
            });
            text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    BindingOperations.GetBindingExpression(text, TextBox.TextProperty)?.UpdateSource();
            };
            return text;
        }
    }
}
