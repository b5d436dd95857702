/*
 * A WPF validation rule that rejects a view name already used by another view in the static Views
 * list. It skips SelectedView so that the view being edited is not compared against itself. Both
 * properties are static, so every instance shares them, and they must be set before validation
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class UniqueViewNameValidationRule : ValidationRule
    {
        public static IEnumerable<View> Views { get; set; }
        public static View SelectedView { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // With no view list assigned, every name passes.
            if(Views != null)
            {
                string name = (string)value;
                foreach (var view in Views)
                {
                    // The view being edited is skipped, so keeping its current name is valid.
                    if (view != SelectedView)
                    {
                        // Uses case-sensitive string equality, so "Top" and "top" are treated as
                        // different names.
                        if(view.Name == name)
                            return new ValidationResult(false, "View name must be unique");
                    }
                }
                return ValidationResult.ValidResult;
            }
            return ValidationResult.ValidResult;
        }
    }
}
