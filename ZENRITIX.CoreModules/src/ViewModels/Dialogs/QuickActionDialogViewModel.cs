/*
 * Closes the quick action dialog as soon as its command text changes, reporting success only when
 * the text is not blank.
 */
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class QuickActionDialogViewModel : DialogViewModel
    {
        private string quickActionCommandText;
        public string QuickActionCommandText
        {
            get
            {
                return quickActionCommandText;
            }
            set
            {
                // Any change closes the dialog; a null or whitespace value closes it without
                // setting DialogResult to true.
                if(Set(() => QuickActionCommandText, ref quickActionCommandText, value))
                {
                    if(!string.IsNullOrWhiteSpace(quickActionCommandText))
                    {
                        DialogResult = true;
                    }
                    CloseDialog();
                }
            }
        }
    }
}
