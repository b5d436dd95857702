/*
 * Controls dragging from the explorer tree. A drag can start only from a scan whose parent is the
 * inspection-data folder. It then carries the whole selection given to the constructor, turned
 * into a list by TypeUtilities.CreateDynamicallyTypedList, and offers it as a copy.
 */
using System.Collections.Generic;
using System.Windows;
using Milabex.WPF.Core;
using Milabex.WPF.DragDrop;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class ExplorerDragHandler : IDragSource
    {
        private readonly IEnumerable<TreeViewItemViewModel> selectedItems;

        public ExplorerDragHandler(IEnumerable<TreeViewItemViewModel> selectedItems)
        {
            this.selectedItems = selectedItems;
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            var scan = dragInfo.SourceItem as ScanViewModel;

            if (scan != null && scan.Parent is InspectionScanFolderViewModel)
            {
                if (selectedItems != null)
                {
                    dragInfo.Data = TypeUtilities.CreateDynamicallyTypedList(selectedItems);
                    // If the helper returns a null list, the drag is offered with no effect, so
                    // nothing can be dropped.
                    dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy : DragDropEffects.None;
                }
            }
            else
            {
                dragInfo.Effects = DragDropEffects.None;
            }
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }
    }
}
