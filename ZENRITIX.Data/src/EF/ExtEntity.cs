/*
 * Base class that lets derived entities report property changes through INotifyPropertyChanged,
 * taking the property name from a lambda expression instead of a string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace ZENRITIX.Data.EF
{
    public abstract class ExtEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name is worked out only when a handler is attached, so with no subscribers the call
        /// does nothing.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<System.Func<T>> propertyExpression)
        {
            if (this.PropertyChanged != null)
            {
                string propertyName = GetPropertyName<T>(propertyExpression);
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Requires a lambda whose body reads a property; for example, () =&gt; Name gives "Name".
        /// A body that is not a member access, such as a method call, throws "Invalid argument",
        /// and a body that reads a field throws "Argument is not a property".
        /// </summary>
        protected string GetPropertyName<T>(Expression<System.Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new System.ArgumentNullException("propertyExpression");

            var body = propertyExpression.Body as MemberExpression;

            if (body == null)
                throw new System.ArgumentException("Invalid argument", "propertyExpression");

            var property = body.Member as PropertyInfo;

            if (property == null)
                throw new System.ArgumentException("Argument is not a property", "propertyExpression");

            return property.Name;
        }

        /// <summary>
        /// Returns false and raises nothing when the values are equal under the default comparer.
        /// Otherwise it writes the field before raising the event, so handlers that read the
        /// property see the new value.
        /// </summary>
        protected bool Set<T>(Expression<System.Func<T>> propertyExpression,
            ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            this.RaisePropertyChanged(propertyExpression);
            return true;
        }
    }
}
