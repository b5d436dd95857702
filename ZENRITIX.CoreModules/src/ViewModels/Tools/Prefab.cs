/*
 * Represents one prefab shape in the picker, with its name, XAML text, icon and the name of the
 * category holding it, and lets the user create categories or move the prefab between lists. A
 * move keeps three things in step: the static PrefabPickerViewModel collections, the prefab's
 * InCategory value and the PrefabController records. In those records a prefab has a row only
 * while it sits in a category. An empty or null InCategory means the general list, which is shown
 * under the translated GENERAL_LIST label.
 */
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class Prefab : ViewModelBase
    {
        public string Name { get; private set; }
        public string XAML { get; private set; }
        public ImageSource Icon { get; private set; }
        /// <summary>
        /// Name of the owning category, with null or empty meaning the general list; moves and
        /// category removal rewrite it.
        /// </summary>
        public string InCategory { get; set; }

        /// <summary>
        /// Translated label that stands for the uncategorised list, both in the move dialog and in
        /// the move comparisons.
        /// </summary>
        public readonly string GENERAL_LIST = TranslationManager.Instance.Translate("General_Prefab_List");


        public Prefab(string name, string xaml, ImageSource icon, string inCategory = null)
        {
            this.Name = name;
            this.XAML = xaml;
            this.Icon = icon;
            this.InCategory = inCategory;
        }

        /// <summary>
        /// This form sets only Name and leaves XAML, Icon and InCategory null.
        /// </summary>
        public Prefab(string name)
        {
            this.Name = name;
        }

        public ICommand AddCategoryCommand { get; private set; }
        public void DoAddCategory(object parameter)
        {
            AddLocationDialogViewModel DialogViewModel = new AddLocationDialogViewModel();
            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Category"), "Views/Images/documentfolder.png", DialogViewModel);


            if (result.HasValue == true && result.Value == true)
            {
                using (PrefabController controller = new PrefabController())
                {
                    Data.EF.Prefab newFolder = new Data.EF.Prefab();
                    // A duplicate name gets the translated Copy_Prefix suffix once, the same rule
                    // Category.DoAddCategory applies.
                    if (PrefabPickerViewModel.Categories.FirstOrDefault(x => x.Name == DialogViewModel.LocationName) == null)
					{
                        newFolder.Name = DialogViewModel.LocationName;
                    }else
					{
                        newFolder.Name = DialogViewModel.LocationName + TranslationManager.Instance.Translate("Copy_Prefix");
                    }
                    newFolder.ListType = (int)PrefabListType.Category;
                    controller.AddPrefab(newFolder);
                    Category tempCategory = new Category(newFolder.Id, newFolder.Name);
                    AddToSortedList(tempCategory);
                }
            }
        }

        public ICommand MoveCategoryCommand { get; private set; }
        //bring up a window to pick category to move it to.
        public void DoMoveCategory(object parameter)
        {
            // A prefab outside any category counts as sitting in the general list, e.g. an
            // InCategory of "" gives an oldCategory equal to GENERAL_LIST.
            string oldCategory = InCategory;
            if(String.IsNullOrEmpty(oldCategory))
            {
                oldCategory = GENERAL_LIST;
            }

            MoveItemDialogViewModel DialogViewModel = new MoveItemDialogViewModel();
            DialogViewModel.NameOfItemType = TranslationManager.Instance.Translate("Category_List");
            DialogViewModel.SelectedItem = oldCategory;
            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Move_Category"), "Views/Images/documentfolder.png", DialogViewModel);
            // Nothing changes unless the dialog is accepted and a different list is chosen;
            // picking the current list skips all three branches.
            if (result.HasValue == true && result.Value == true && oldCategory.CompareTo(DialogViewModel.SelectedItem) != 0)
            {
                //check if this was removed from an actual category
                if (DialogViewModel.SelectedItem.CompareTo(GENERAL_LIST) == 0)
                {
                    // Order matters here: the prefab is leaving a real category, so InCategory
                    // still names that category and must be used for the lookup before it is
                    // cleared. The database row is then found by Name and deleted.
                    using (PrefabController controller = new PrefabController())
                    {
                        //find the prefab category in the global list and the one currently in
                        PrefabPickerViewModel.Categories.FirstOrDefault(x => x.Name == InCategory).catPrefabs.Remove(this);
                        //change prefab variable inCategory to the category we're putting it in
                        InCategory = "";
                        //insert into sorted list
                        AddToSortedList(this, PrefabPickerViewModel.RemainingPrefabs);
                        //find and remove the data entry
                        Data.EF.Prefab temp = controller.GetPrefab(Name);
                        controller.RemovePrefab(temp);
                    }
                }//check for adding item to a category vs. removing from a category
                else if (oldCategory.CompareTo(GENERAL_LIST) == 0)
                {
                    // A prefab coming from the general list has no database row yet, so one is
                    // created with the destination category's Id as ParentId.
                    using (PrefabController controller = new PrefabController())
                    {
                        PrefabPickerViewModel.RemainingPrefabs.Remove(this);
                        Category selectedCategory = PrefabPickerViewModel.Categories.FirstOrDefault(x => x.Name == DialogViewModel.SelectedItem);
                        //change prefab variable inCategory to the category we're putting it in
                        InCategory = DialogViewModel.SelectedItem;
                        //insert into sorted list
                        AddToSortedList(this, selectedCategory.catPrefabs);
                        //add data entry from scratch
                        Data.EF.Prefab newEntry = new Data.EF.Prefab();
                        newEntry.ParentId = selectedCategory.Id;
                        newEntry.Name = Name;
                        //this means a prefab because 0 is used as default list type in controller/database
                        newEntry.ListType = 0;
                        controller.AddPrefab(newEntry);
                    }
                }
                else //move from one location to another
                {
                    // Both categories are resolved before InCategory is overwritten, because
                    // tempOld is found by the old name; the existing row keeps its identity and
                    // only its ParentId changes.
                    using (PrefabController controller = new PrefabController())
                    {
                        Category tempOld = PrefabPickerViewModel.Categories.FirstOrDefault(x => x.Name == InCategory);
                        Category tempDestination = PrefabPickerViewModel.Categories.FirstOrDefault(x => x.Name == DialogViewModel.SelectedItem);
                        //find the prefab category in the global list and the one currently in
                        tempOld.catPrefabs.Remove(this);
                        //change prefab variable inCategory to the category we're putting it in
                        InCategory = DialogViewModel.SelectedItem;
                        //insert into sorted list
                        AddToSortedList(this, tempDestination.catPrefabs);
                        //find and replace the tempoldid with the new id;
                        Data.EF.Prefab temp = controller.GetPrefab(Name);
                        temp.ParentId = tempDestination.Id;
                        controller.UpdatePrefab(temp);
                    }
                }
            }
        }
        /// <summary>
        /// Same ordered insert as Category.AddToSortedList(Category): the category goes before the
        /// first greater name under string.CompareTo, or at the end.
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
        /// General form used for both RemainingPrefabs and a category's catPrefabs, e.g. 'Gate'
        /// into ['Arc','Valve'] goes to index 1, and into an empty collection it goes to index 0.
        /// </summary>
        public void AddToSortedList(Prefab newPrefab, ObservableCollection<Prefab> collection)
        {
            int index = 0;
            bool inserted = false;
            int length = collection.Count;
            for (; index < length && !inserted; index++)
            {
                if (newPrefab.Name.CompareTo(collection[index].Name) < 0)
                {
                    collection.Insert(index, newPrefab);
                    inserted = true;
                }
            }
            if (!inserted)
            {
                collection.Insert(index, newPrefab);
            }
        }
    }
}
