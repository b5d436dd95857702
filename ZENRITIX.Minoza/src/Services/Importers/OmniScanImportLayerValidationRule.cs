/*
 * Checks a whole binding group of import layers at once and reports every problem in one message.
 * Each bound item that implements IDataErrorInfo supplies its combined Error text. The
 * configuration model is taken from the first layer that is visited, and every layer is then
 * reported back to it through ValidLayer with its own pass or fail flag.
 */
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Globalization;
using System.ComponentModel;
using Milabex.WPF.Core;
using System.Windows.Data;

namespace ZENRITIX.Minoza.Services.Importers
{
    /// <summary>
    /// Configure a validation rule for omni scan import layers
    /// </summary>
    public class OmniScanImportLayerValidationRule : ValidationRule
    {
        /// <summary>
        /// Override the base class
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(
            object value, CultureInfo cultureInfo)
        {
            // The rule expects to be attached to a BindingGroup, so value is always cast to one
            // here.
            BindingGroup bindingGroup = (BindingGroup)value;

            OmniScanConfigurationViewModel model = null;

            StringBuilder st = null;
            foreach (object item in bindingGroup.Items)
            {
                IDataErrorInfo info = item as IDataErrorInfo;

                if (info != null)
                {
                    // Tracks whether this one layer passed, apart from the group's overall result.
                    bool normal = true;

                    if (!string.IsNullOrEmpty(info.Error))
                    {
                        if (st == null)
                            st = new StringBuilder();

                        // Append it if it has one
                        st.Append((st.Length > 0 ? ", " : "") + info.Error);

                        normal = false;
                    }

                    // Items are read as OmniScanImportLayer, so every IDataErrorInfo item in the
                    // group is expected to be one. The model is looked up once and then reused for
                    // the rest of the items.
                    if (model == null)
                        model = (item as OmniScanImportLayer).Model;

                    if (model != null)
                        model.ValidLayer(item as OmniScanImportLayer, normal);
                }
            }

            // The builder is only created when an error is found, so null means every item passed.
            if (st != null)
                return new ValidationResult(false, st.ToString());
            else
                return ValidationResult.ValidResult;
        }
    }
}
