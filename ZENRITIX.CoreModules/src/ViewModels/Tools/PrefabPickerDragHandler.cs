/*
 * Drag source for the prefab picker that starts a copy drag carrying the picker's selected prefab
 * as a new Prefab named DRAG; on drop the source does nothing.
 */
using Milabex.WPF.DragDrop;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class PrefabPickerDragHandler : IDragSource
    {
        PrefabPickerViewModel prefabPickerViewModel;
        public PrefabPickerDragHandler(PrefabPickerViewModel prefabPickerViewModel)
        {
            this.prefabPickerViewModel = prefabPickerViewModel;
        }
        public void Dropped(IDropInfo dropInfo)
        {
        }
        public void StartDrag(IDragInfo dragInfo)
        {
            // Without a selection no drag data is set.
            if (prefabPickerViewModel.SelectedPrefab != null)
            {
                dragInfo.Data = new Prefab("DRAG", prefabPickerViewModel.SelectedPrefab.XAML, prefabPickerViewModel.SelectedPrefab.Icon);
                dragInfo.Effects = DragDropEffects.Copy;
            }
        }
    }

}
