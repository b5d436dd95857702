/*
 * Backs a dialog for renaming an item: OkCommand runs DoOk, which accepts and closes the dialog
 * only when ItemName has visible text.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class RenameItemDialogViewModel : DialogViewModel
    {
        private string itemName;

        public RenameItemDialogViewModel()
        {
            OkCommand = new DelegateCommand(DoOk);
        }

        public ICommand OkCommand { get; private set; }

        public string ItemName {
            get { return itemName; }
            set {
                Set(() => ItemName, ref itemName, value);
            }
        }

        private void DoOk(object param)
        {
            if (!string.IsNullOrWhiteSpace(ItemName)) {
                DialogResult = true;
                CloseDialog();
                return;
            }

            // Reached only for null, empty or whitespace names; the warning text is looked up by
            // key through the translation manager and the dialog stays open.
            ServiceManager.GetService<Core.Services.IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_name_entered"));
        }
    }
}
