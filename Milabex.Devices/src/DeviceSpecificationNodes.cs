using ProtoBuf;
using Milabex.Devices.Common.DeviceSpecificationMarkup;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Milabex.Devices
{
    [ProtoContract]
    public class DeviceControlGroup : DeviceControlNode
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public IEnumerable<DeviceControlNode> Children { get; set; }
    }

    [ProtoContract]
    [ProtoInclude(100, typeof(DeviceControlGroup))]
    [ProtoInclude(101, typeof(DeviceOutputAnalogueControl))]
    public abstract class DeviceControlNode : System.ComponentModel.INotifyPropertyChanged
    {
        [ProtoMember(1)]
        public string Key { get; set; }

        public override string ToString()
        {
            return Key;
        }

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            if (this.PropertyChanged != null)
            {
                string propertyName = GetPropertyName(propertyExpression);
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        protected static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var body = propertyExpression.Body as System.Linq.Expressions.MemberExpression;

            if (body == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            var property = body.Member as System.Reflection.PropertyInfo;

            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }

        protected bool Set<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            RaisePropertyChanged(propertyExpression);
            return true;
        }
        #endregion
    }

    [ProtoContract]
    public class DeviceOutputAnalogueControl : DeviceControlNode
    {
        #region Serializable members

        [ProtoMember(1)]
        public IEnumerable<DeviceParameterProperty> Properties { get; set; }
        private string serializedValue;
        [ProtoMember(2)]
        public string SerializedValue
        {
            get
            {
                return serializedValue;
            }
            set
            {
                Set(() => SerializedValue, ref serializedValue, value);
            }
        }

        #endregion

        #region Non-serializable members

        private object bindingValue;
        public object BindingValue { 
            get 
            {
                return bindingValue;
            }

            set
            {
                Set(() => BindingValue, ref bindingValue, value);
            }
        }

        #endregion

        public T GetValue<T>()
        {
            try
            {
                return (T)Convert.ChangeType(serializedValue, typeof(T));
            }
            catch
            {
                return default(T);
            }
        }
    }

    [ProtoContract]
    public class DeviceParameter : DeviceParameterNode, System.Reflection.ICustomTypeProvider
    {
        #region Serializable members

        [ProtoMember(1)]
        public IEnumerable<DeviceParameterProperty> Properties { get; set; }

        [ProtoMember(2)]
        public IEnumerable<DeviceParameterTrigger> Triggers { get; set; }

        [ProtoMember(3)]
        public IEnumerable<DeviceParameterListValue> ListValues { get; set; }

        private string serializedValue;
        [ProtoMember(4)]
        public string SerializedValue
        {
            get
            {
                return serializedValue;
            }

            set
            {
                Set(() => SerializedValue, ref serializedValue, value);
            }
        }
        
        public DeviceParameterType DataType { get; set; }

        #endregion

        #region Non-serializable members

        private object bindingValue;
        public event EventHandler<DeviceParameterChangedEventArgs> ParameterChanged;
        
        public object BindingValue { 
            get 
            {
                return bindingValue;
            }

            set
            {
                var isChanged = Set(() => BindingValue, ref bindingValue, value);
                if (isChanged)
                {
                    if (value is DeviceParameterListValue)
                    {
                        serializedValue = (value as DeviceParameterListValue).Key;
                    } 
                    else
                    {
                        serializedValue = value == null ? null : value.ToString();
                    }
                    if (ParameterChanged != null)
                    {
                        ParameterChanged(this, new DeviceParameterChangedEventArgs(this));
                    }
                }
            }
        }

        #endregion

        #region Methods

        public T GetValue<T>()
        {
            try
            {
                return (T)Convert.ChangeType(serializedValue, typeof(T));
            } 
            catch
            {
                return default(T);
            }
        }
        
        #endregion

        #region ICustomTypeProvider

        DeviceParameterCustomType customType;
        public DeviceParameter()
        {
            customType = new DeviceParameterCustomType(this);
        }

        public Type GetCustomType()
        {
            return this.customType;
        }
        
        public void SetPropertyValue(string propertyName, object value)
        {
            Properties.SingleOrDefault(p => p.Name == propertyName).Value = value == null ? null : value.ToString();
        }

        public object GetPropertyValue(string propertyName)
        {
            return Properties.SingleOrDefault(p => p.Name == propertyName).Value;
        }

        #endregion
    }

    public class DeviceParameterChangedEventArgs : EventArgs
    {
        public DeviceParameter Parameter { get; private set; }

        public DeviceParameterChangedEventArgs(DeviceParameter parameter)
        {
            Parameter = parameter;
        }
    }

    [ProtoContract]
    public class DeviceParameterGroup : DeviceParameterNode
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public IEnumerable<DeviceParameterNode> Children { get; set; }
    }

    [ProtoContract]
    public class DeviceParameterListValue
    {
        [ProtoMember(1)]
        public string Key { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }
    }

    [ProtoContract]
    [ProtoInclude(100, typeof(DeviceParameterGroup))]
    [ProtoInclude(101, typeof(DeviceParameter))]
    public abstract class DeviceParameterNode: System.ComponentModel.INotifyPropertyChanged
    {
        [ProtoMember(1)]
        public string Key { get; set; }
        
        public override string ToString()
        {
            return Key;
        }

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            if (this.PropertyChanged != null)
            {
                string propertyName = GetPropertyName(propertyExpression);
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        protected static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var body = propertyExpression.Body as System.Linq.Expressions.MemberExpression;

            if (body == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            var property = body.Member as System.Reflection.PropertyInfo;

            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }

        protected bool Set<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            RaisePropertyChanged(propertyExpression);
            return true;
        }
        #endregion
    }

    [ProtoContract]
    public class DeviceParameterProperty
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public string Value { get; set; }
    }

    [ProtoContract]
    public class DeviceParameterTrigger
    {
        
    }
}
