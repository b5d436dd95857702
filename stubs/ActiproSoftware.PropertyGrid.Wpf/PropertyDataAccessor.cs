// Stand-in for Actipro's property data accessors (PropertyGrid WPF library): one property of the
// selected object, read and written through its property descriptor.
using System;
using System.ComponentModel;
using System.Globalization;

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Primitives
{
    public interface IPropertyDataAccessor
    {
        /// <summary>The name shown for the property.</summary>
        string DisplayName { get; }

        /// <summary>The property's own name.</summary>
        string ValueName { get; }

        object Value { get; set; }
    }

    /// <summary>A row of the property grid.</summary>
    public class PropertyDescriptorDataAccessor : IPropertyDataAccessor, INotifyPropertyChanged
    {
        private readonly object component;
        private readonly PropertyDescriptor descriptor;
        private readonly Action<PropertyDescriptorDataAccessor> changed;

        internal PropertyDescriptorDataAccessor(object component, PropertyDescriptor descriptor, Action<PropertyDescriptorDataAccessor> changed)
        {
            this.component = component;
            this.descriptor = descriptor;
            this.changed = changed;
            descriptor.AddValueChanged(component, OnComponentValueChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName => descriptor.DisplayName;

        public string ValueName => descriptor.Name;

        public string Category => descriptor.Category;

        public string Description => descriptor.Description;

        public bool IsReadOnly => descriptor.IsReadOnly;

        public Type ValueType => descriptor.PropertyType;

        public object Value
        {
            get { return descriptor.GetValue(component); }
            set
            {
                object converted = Convert(value);
                if (Equals(converted, Value))
                    return;
                descriptor.SetValue(component, converted);
                changed?.Invoke(this);
            }
        }

        /// <summary>The value as text, for text boxes; text that does not convert throws, which the binding shows.</summary>
        public string ValueText
        {
            get
            {
                object value = Value;
                return value == null ? string.Empty : descriptor.Converter.ConvertToString(null, CultureInfo.CurrentCulture, value);
            }
            set { Value = value; }
        }

        private object Convert(object value)
        {
            if (value == null || descriptor.PropertyType.IsInstanceOfType(value))
                return value;
            if (value is string text)
                return descriptor.Converter.ConvertFromString(null, CultureInfo.CurrentCulture, text);
            return descriptor.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
        }

        private void OnComponentValueChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ValueText)));
        }

        internal void Detach()
        {
            descriptor.RemoveValueChanged(component, OnComponentValueChanged);
        }
    }
}
