/*
 * Builds the list of destinations an item can be moved to and records the user's choice in
 * SelectedItem, with DoOk accepting and closing the dialog; NameOfItemType is a bindable label the
 * caller sets.
 */
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class MoveItemDialogViewModel : DialogViewModel
    {
        private string nameOfItemType;
        private string selectedItem;

        public ICommand OkCommand { get; private set; }

        public string NameOfItemType {
            get { return nameOfItemType; }
            set { Set(() => NameOfItemType, ref nameOfItemType, value); }
        }

        public string SelectedItem {
            get { return selectedItem; }
            set { Set(() => SelectedItem, ref selectedItem, value); }
        }

        public ObservableCollection<string> AvailableItems { get; private set; }

        public MoveItemDialogViewModel()
        {
            OkCommand = new DelegateCommand(DoOk);
            AvailableItems = new ObservableCollection<string>();
            // The translated general prefab list entry always comes first, followed by every
            // prefab category name in the order the controller returns them.
            AvailableItems.Add(TranslationManager.Instance.Translate("General_Prefab_List"));
            // The controller is disposed as soon as the names are copied.
            using (PrefabController controller = new PrefabController())
            {
                foreach (var category in controller.ListCategories())
                {
                    AvailableItems.Add(category.Name);
                }
            }
        }

        private void DoOk(object param)
        {
            DialogResult = true;
            CloseDialog();
        }
    }
}
