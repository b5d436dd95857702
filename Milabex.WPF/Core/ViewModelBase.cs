using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace Milabex.WPF.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// A simple ViewModel base that also acts as a Mediator for the View.
    /// <para/>
    /// This class provides an implementation for INotifyPropertyChanged and can be utilized for simple properties
    /// on a viewmodel.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, INotifyPropertyChanging
    {
        #region Events

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when [property changing].
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        #endregion

        #region Constructors

        public ViewModelBase()
        {
            this.BindCommands();
        }

        #endregion Constructors

        #region Notification Methods

        /// <summary>
        /// Sets the specified property reference.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fieldReference">The property reference.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns></returns>
        public bool SetProperty<T>(ref T fieldReference, T newValue, Expression<Func<T>> propertyExpression)
        {
            bool changed = false;

            if (!object.Equals(fieldReference, newValue))
            {
                changed = true;

                fieldReference = newValue;
                NotifyPropertyChanged(propertyExpression);
            }

            return changed;
        }

        public void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void RaisePropertyChanged(string name)
        {
            NotifyPropertyChanged(name);
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            NotifyPropertyChanged(propertyExpression);
        }

        /// <summary>
        /// Notifies the property has changed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        public void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (this.PropertyChanged != null)
            {
                string propertyName = GetPropertyName(propertyExpression);
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.ArgumentException"></exception>
        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            MemberExpression body = propertyExpression.Body as MemberExpression;

            if (body == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            PropertyInfo property = body.Member as PropertyInfo;

            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }

        /// <summary>
        /// Sets the specified property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="field">The field.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns></returns>
        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;

            NotifyPropertyChanged(propertyExpression);

            return true;
        }
        #endregion

        #region Command Controls

        /// <summary>
        /// Wire up command properties as collections of UI elements that raise to certain command events.
        /// </summary>
        protected void BindCommands()
        {
            // Get all properties on the base object.
            PropertyInfo[] properties = this.GetType().GetProperties();

            // Process each.
            foreach (PropertyInfo property in properties)
            {
                // Only unset command properties.
                if (property.PropertyType.IsAssignableFrom(typeof(ICommand)) &&
                    property.Name.EndsWith("Command") &&
                    property.GetValue(this) == null)
                {
                    // The name of the method being queried for an "Execute" style method.
                    string methodName = property.Name.Substring(0, property.Name.Length - 7);

                    // The name of the implemented operation on the property.
                    string operationName = string.Format("Do{0}", methodName);

                    // Get the method on the object if there is one.
                    MethodInfo operation = this.GetType().GetMethod(operationName,
                        BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

                    if (operation != null)
                    {
                        // Set the property.
                        property.SetValue(this, new DelegateCommand(
                            (Action<object>)operation.CreateDelegate(typeof(Action<object>), this)));
                    }
                }
            }

            return;
        }
        #endregion
    }
}
