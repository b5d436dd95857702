/*
 * Models one prefab category in the prefab picker and handles removing, adding and renaming
 * categories. Each category pairs a database record, found by Id through PrefabController, with an
 * observable list of prefabs. That list is rebuilt by matching the database's child rows by name
 * against the prefabs loaded from disk. Every edit works on PrefabPickerViewModel's static
 * Categories and RemainingPrefabs collections, and AddToSortedList keeps them in ascending name
 * order, so those collections must exist before any command runs.
 */
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class Category : ViewModelBase
    {
        /// <summary>
        /// Backing field for SelectedPrefab, written through Set so bindings are notified.
        /// </summary>
        Prefab selectedPrefab;

        public int Id { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Prefabs shown under this category; the move and remove commands edit this collection in
        /// place, so bindings keep seeing the same instance.
        /// </summary>
        public ObservableCollection<Prefab> catPrefabs { get; private set; }


        /// <summary>
        /// Builds an empty category without touching the database, for a category that has just
        /// been created.
        /// </summary>
        public Category(int id, string name)
        {
            Id = id;
            Name = name;
            catPrefabs = new ObservableCollection<Prefab>();
        }
		//this constructor takes in an available prefabs list and allows the category to instantiate the prefab's data into the category.
        public Category(int id, string name, ObservableCollection<Prefab> availablePrefabs)
        {
            Id = id;
            Name = name;
            catPrefabs = new ObservableCollection<Prefab>();
            using (PrefabController controller = new PrefabController())
            {
                // A child row whose name has no match in availablePrefabs is treated as stale; a
                // matched row gets a fresh Prefab carrying the disk copy's XAML and icon, with
                // this category's Name as InCategory.
                foreach (Data.EF.Prefab temp in controller.ListChildPrefabs(id))
                {
                    Prefab prefabDetailedData = GetPrefabDetails(temp.Name, availablePrefabs);
                    //can not find the prefab, remove it from db
                    if (prefabDetailedData == null)
                    {
                        controller.RemovePrefab(temp);
                    }
                    else
                    {
                        catPrefabs.Add(new Prefab(temp.Name, prefabDetailedData.XAML, prefabDetailedData.Icon, Name));
                    }
                }
            }
        }
        public Prefab SelectedPrefab
        {
            get
            {
                return this.selectedPrefab;
            }
            set
            {
                Set(() => this.SelectedPrefab, ref this.selectedPrefab, value);
            }
        }

        //gets a prefab from the available prefabs set.
        Prefab GetPrefabDetails(string name, ObservableCollection<Prefab> availablePrefabs)
        {
            // Linear search with String.Equals, which is exact and case-sensitive: returns the
            // first match or null, so 'valve' does not match 'Valve'.
            Prefab result = null;
            foreach (Prefab temp in availablePrefabs)
            {
                if (String.Equals(name, temp.Name))
                {
                    result = temp;
                    break;
                }
            }
            return result;
        }

        public ICommand RemoveCategoryCommand { get; private set; }
        //delete the category
        public void DoRemoveCategory(Object parameter)
        {
            //remove the category
            //move elements to remaining prefabs list
            //remove category from settings.
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_category")))
            {
                // On confirmation each prefab loses its category and is reinserted in name order
                // into RemainingPrefabs, before the category's own record is deleted by Id and the
                // category leaves the static list.
                foreach (Prefab temp in catPrefabs)
                {
                    temp.InCategory = "";
                    AddToSortedList(temp);
                }
                // Cleared only after the loop, since removing items from catPrefabs while
                // enumerating it would throw.
                catPrefabs.Clear();
                using (PrefabController controller = new PrefabController())
                {
                    controller.RemovePrefab(controller.GetPrefab(Id));
                }
                PrefabPickerViewModel.Categories.Remove(this);
            }
        }

        public ICommand AddCategoryCommand { get; private set; }
        public void DoAddCategory(Object parameter)
        {
            AddLocationDialogViewModel DialogViewModel = new AddLocationDialogViewModel();
            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Category"), "Views/Images/documentfolder.png", DialogViewModel);

            if (result.HasValue == true && result.Value == true)
            {
                using (PrefabController controller = new PrefabController())
                {
                    Data.EF.Prefab newFolder = new Data.EF.Prefab();
                    // A name already used by an in-memory category gets the translated Copy_Prefix
                    // appended once, e.g. an existing 'Pipes' makes the new one 'Pipes' followed
                    // by that text.
                    if (PrefabPickerViewModel.Categories.FirstOrDefault(x => x.Name == DialogViewModel.LocationName) == null)
                    {
                        newFolder.Name = DialogViewModel.LocationName;
                    }
                    else
                    {
                        newFolder.Name = DialogViewModel.LocationName + TranslationManager.Instance.Translate("Copy_Prefix");
                    }
                    // ListType marks this row as a category rather than a prefab entry.
                    newFolder.ListType = (int)PrefabListType.Category;
                    controller.AddPrefab(newFolder);
                    // The Id is read from newFolder after AddPrefab, so the new category carries
                    // whatever Id the record holds once the controller has added it.
                    Category temp = new Category(newFolder.Id, newFolder.Name);
                    AddToSortedList(temp);
                }
            }
        }

        public ICommand RenameCategoryCommand { get; private set; }
        public void DoRenameCategory(Object parameter)
        {
            RenameItemDialogViewModel DialogViewModel = new RenameItemDialogViewModel();
            DialogViewModel.ItemName = Name;
            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Rename_Category"), "Views/Images/documentfolder.png", DialogViewModel);

            if (result.HasValue == true && result.Value == true)
            {
                using (PrefabController controller = new PrefabController())
                {
                    // Name changes before the record update so the database row and the
                    // replacement category both use the new name.
                    Name = DialogViewModel.ItemName;
                    Data.EF.Prefab newFolder = controller.GetPrefab(Id);
                    newFolder.Name = Name;
                    controller.UpdatePrefab(newFolder);
                    // The replacement is rebuilt from the database with the current catPrefabs as
                    // the lookup set, so its prefabs carry the new name in InCategory; this
                    // instance is then swapped out and the replacement re-sorted under its new
                    // name.
                    Category temp = new Category(Id, Name, catPrefabs);
                    PrefabPickerViewModel.Categories.Remove(this);
                    AddToSortedList(temp);
                }
            }
        }

        /// <summary>
        /// Inserts before the first category whose name compares greater under culture-sensitive
        /// string.CompareTo, or at the end if none does; e.g. 'Beta' into ['Alpha','Gamma'] lands
        /// at index 1. If the loop ends without inserting, index equals the original count.
        /// </summary>
        public void AddToSortedList(Category newCategory)
        {
            int index = 0;
            bool inserted = false;
            int length = PrefabPickerViewModel.Categories.Count;
            for (; index < length && !inserted; index++)
            {
                if (newCategory.Name.CompareTo(PrefabPickerViewModel.Categories[index].Name) < 0)
                {
                    PrefabPickerViewModel.Categories.Insert(index, newCategory);
                    inserted = true;
                }
            }
            if (!inserted)
            {
                PrefabPickerViewModel.Categories.Insert(index, newCategory);
            }
        }
        /// <summary>
        /// Same ordered insert as above, applied to the static RemainingPrefabs list.
        /// </summary>
        public void AddToSortedList(Prefab newPrefab)
        {
            int index = 0;
            bool inserted = false;
            int length = PrefabPickerViewModel.RemainingPrefabs.Count;
            for (; index < length && !inserted; index++)
            {
                if (newPrefab.Name.CompareTo(PrefabPickerViewModel.RemainingPrefabs[index].Name) < 0)
                {
                    PrefabPickerViewModel.RemainingPrefabs.Insert(index, newPrefab);
                    inserted = true;
                }
            }
            if (!inserted)
            {
                PrefabPickerViewModel.RemainingPrefabs.Insert(index, newPrefab);
            }
        }
    }
}
