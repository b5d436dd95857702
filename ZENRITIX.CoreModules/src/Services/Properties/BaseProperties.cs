/*
 * Holds the object being wrapped for a property grid and raises PropertyChanged for it, either
 * from a plain name or from a lambda such as () => LabelColor. The lambda form extracts the
 * property's name at run time, so renaming the property keeps the raised name correct.
 */
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class BaseProperties : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public object WrappedObject { get; private set; }

        public BaseProperties(object wrappedObject)
        {
            WrappedObject = wrappedObject;
        }

        /// <summary>
        /// The name is only extracted when a handler is attached, so a bad expression throws only
        /// while something is listening.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (PropertyChanged != null)
            {
                string propertyName = GetPropertyName<T>(propertyExpression);
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Accepts only a lambda whose body is a property access; () =&gt; Name yields "Name". Null
        /// throws ArgumentNullException, a method call or constant body throws "Invalid argument",
        /// and a field access throws "Argument is not a property".
        /// </summary>
        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            var property = memberExpression.Member as PropertyInfo;

            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }
    }
}
