/*
 * Holds the name and notes entered for a new inspection area, raising change notification through
 * the base Set helper.
 */
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class AddInspectionAreaDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Any string, including null or empty, is accepted here; nothing in this class checks the
        /// name before the dialog closes.
        /// </summary>
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                Set(() => Name, ref name, value);
            }
        }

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

     
        public AddInspectionAreaDialogViewModel()
        {
        
        }
    }
}
