/*
 * Binds one filter setting to the UI. Each control keeps the owning filter and the PropertyInfo of
 * the setting, and subclasses read and write the value through that PropertyInfo. Every
 * RaisePropertyChanged both notifies WPF bindings and publishes a filter-changed event through the
 * filter. The ValueChangeComplete command lets the view signal that an edit is final.
 */
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;

namespace ZENRITIX.Core.Graphics.Filters
{
    public abstract class FilterControl : INotifyPropertyChanged
    {
        /// <summary>
        /// When executed, this command publishes a non-intermediate filter-changed event, whatever
        /// parameter it is given; CanExecute always returns true.
        /// </summary>
        public class ValueChangeCompleteCommand : ICommand
        {
            public Filter filter;
            public ValueChangeCompleteCommand(Filter filter)
            {
                this.filter = filter;

            }
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                this.filter.RaiseValueChangeComplete();
            }
        }

        #region Constructors

        /// <summary>
        /// The type string ("boolean" or "double" in the derived controls) is exposed as Type so
        /// the view can choose a template for the control.
        /// </summary>
        public FilterControl(Filter filter, PropertyInfo propertyInfo, string name, string type)
        {
            // Store
            this.filter = filter;
            this.propertyInfo = propertyInfo;
            this.name = name;
            this.type = type;

            this.valueChangeComplete = new ValueChangeCompleteCommand(this.filter);
        }

        #endregion

        #region ValueChangeComplete

        private ICommand valueChangeComplete;

        public ICommand ValueChangeComplete
        {
            get { return valueChangeComplete; }
        }

        #endregion

        #region Filter

        private Filter filter;

        public Filter Filter
        {
            get
            {
                return this.filter;
            }

            set
            {
                this.filter = value;
            }
        }

        #endregion
        #region PropertyInfo

        private PropertyInfo propertyInfo;

        public PropertyInfo PropertyInfo
        {
            get
            {
                return this.propertyInfo;
            }

            set
            {
                this.propertyInfo = value;
            }
        }

        #endregion
        #region Name

        private string name;

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        #endregion
        #region Type

        private string type;

        public string Type
        {
            get
            {
                return this.type;
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The filter event is published even when no WPF listener is attached, so every setting
        /// change reaches the event hub, with the flag passed through.
        /// </summary>
        public virtual void RaisePropertyChanged(string name, bool isIntermediateEvent)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

            this.filter.RaiseFilterUpdated(isIntermediateEvent);
        }

        #endregion
    }
}
