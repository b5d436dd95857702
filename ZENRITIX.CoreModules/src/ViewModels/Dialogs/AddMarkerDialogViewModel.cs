/*
 * Holds the notes text and the chosen pin index that the marker dialog binds to, both raising
 * change notification through Set.
 */
using ZENRITIX.Core.ViewModels;


namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class AddMarkerDialogViewModel : DialogViewModel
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
        /// <summary>
        /// Starts at 0, so the first pin is the selection unless the view changes it.
        /// </summary>
        private int selectedPinIndex;
        public int SelectedPinIndex
        {
            get
            {
                return selectedPinIndex;
            }
            set
            {
                Set(() => SelectedPinIndex, ref selectedPinIndex, value);
            }
        }


        public AddMarkerDialogViewModel()
        {

        }
    }
}
