/*
 * Sets one property, named by a lambda expression, on a wrapped object and then refreshes the
 * property view and the drawing. The expression only identifies the PropertyInfo; reads and writes
 * go through reflection on wrappedObject. The old value is read at each execute, so redo captures
 * it again before writing.
 */
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Services.Properties;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class EditPropertyAction<T> : LayoutAction
    {
        private BaseItemProperties properties;
        private object wrappedObject;
        private PropertyInfo property;
        private object value;
        private object oldValue;

        public EditPropertyAction(LayoutManager layoutManager, BaseItemProperties properties, object wrappedObject,
            Expression<Func<T>> propertyExpression, object value) : base(layoutManager)
        {
            Name = TranslationManager.Instance.Translate("Edit_property");

            this.properties = properties;
            this.wrappedObject = wrappedObject;
            // An expression such as () => item.Width gives a MemberExpression whose Member is the
            // Width property. A method call or a field fails the checks below with
            // ArgumentException.
            if (propertyExpression != null)
            {
                var memberExpression = propertyExpression.Body as MemberExpression;
                if (memberExpression == null)
                {
                    throw new ArgumentException("Invalid argument", "propertyExpression");
                }

                this.property = memberExpression.Member as PropertyInfo;
                if (this.property == null)
                {
                    throw new ArgumentException("Argument is not a property", "propertyExpression");
                }
            }

            this.value = value;
        }

        protected override void ExecuteCore()
        {
            this.oldValue = property.GetValue(wrappedObject, null);
            property.SetValue(wrappedObject, value, null);
            properties.Refresh();

            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            property.SetValue(wrappedObject, oldValue, null);
            properties.Refresh();
            LayoutManager.ForceDraw();
        }
    }
}
