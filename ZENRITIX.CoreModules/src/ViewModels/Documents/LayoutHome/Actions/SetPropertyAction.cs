/*
 * Sets one property of the object wrapped by a BaseProperties instance through reflection, and can
 * undo it. The PropertyInfo is resolved from the wrapped object's runtime type at construction.
 * ExecuteCore saves the current value before writing the new one. In both directions the action
 * raises PropertyChanged on the wrapper and refreshes the property editor service.
 */
using System;
using System.Reflection;
using Milabex.WPF.Core.UndoRedo;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Services.Properties;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class SetPropertyAction : BaseAction
    {
        private string propertyName;
        private LayoutManager layoutManager;

        public BaseProperties PropertyWrapper { get; private set; }
        public PropertyInfo Property { get; private set; }
        public Object Value { get; private set; }
        public Object OldValue { get; private set; }

        public SetPropertyAction(BaseProperties propertyWrapper, string propertyName, object value, LayoutManager layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Edit_property");
            this.PropertyWrapper = propertyWrapper;
            // propertyName must name a public property of the wrapped object's runtime type,
            // because GetProperty returns null otherwise.
            this.Property = propertyWrapper.WrappedObject.GetType().GetProperty(propertyName);
            this.Value = value;
            this.propertyName = propertyName;
        }

        protected override void ExecuteCore()
        {
            // The old value is read at execution, not at construction, so a repeated execution
            // records whatever the property holds at that moment.
            this.OldValue = Property.GetValue(PropertyWrapper.WrappedObject, null);
            Property.SetValue(PropertyWrapper.WrappedObject, Value, null);
            PropertyWrapper.RaisePropertyChanged(propertyName);
            ServiceManager.GetService<IPropertyEditorService>().Refresh();
        }

        protected override void UnExecuteCore()
        {
            Property.SetValue(PropertyWrapper.WrappedObject, OldValue, null);
            PropertyWrapper.RaisePropertyChanged(propertyName);
            ServiceManager.GetService<IPropertyEditorService>().Refresh();
        }
    }
}
