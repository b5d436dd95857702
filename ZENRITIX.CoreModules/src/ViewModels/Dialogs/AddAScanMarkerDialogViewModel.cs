/*
 * Holds the notes text that the A-scan marker dialog binds to, raising change notification through
 * the base Set helper.
 */
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class AddAScanMarkerDialogViewModel : DialogViewModel
    {
        private string notes;
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                Set(() => Notes, ref notes, value);
            }
        }

        public AddAScanMarkerDialogViewModel()
        {

        }
    }
}
