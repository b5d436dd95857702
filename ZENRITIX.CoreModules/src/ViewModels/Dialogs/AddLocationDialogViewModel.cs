/*
 * Holds a location name and closes the dialog with a positive result only when a name has been
 * entered. Otherwise it shows a translated warning and stays open.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.Windows.Input;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class AddLocationDialogViewModel : DialogViewModel
    {
        private string locationName;
        public string LocationName
        {
            get
            {
                return locationName;
            }
            set
            {
                Set(() => LocationName, ref locationName, value);
            }
        }


        public AddLocationDialogViewModel()
        {
            // The save command is created in the constructor, so the binding has a target as soon
            // as the view model exists.
            SaveDialogCommand = new DelegateCommand(DoSaveDialog);
        }

        public ICommand SaveDialogCommand { get; private set; }
        private void DoSaveDialog(object param)
        {
            // Null, empty and whitespace-only names such as "   " all fail this check; returning
            // here leaves DialogResult unset and the dialog open.
            if (string.IsNullOrWhiteSpace(LocationName))
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_name_entered"));
                return;
            }
            DialogResult = true;
            CloseDialog();
        }
    }
}
