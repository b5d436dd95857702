/*
 * Drag-and-drop target that shows a copy effect only while hovering over a LayoutViewModel item,
 * and on drop does nothing but reset the effect to none.
 */
using Milabex.WPF.DragDrop;

namespace ZENRITIX.CoreModules.ViewModels {
    public class ExplorerDropHandler : IDropTarget {
        public void DragOver(IDropInfo dropInfo) {
            if (dropInfo.TargetItem != null && dropInfo.TargetItem is LayoutViewModel) {
                dropInfo.Effects = System.Windows.DragDropEffects.Copy;
            } else {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
            }
        }

        public void Drop(IDropInfo dropInfo) {
            dropInfo.Effects = System.Windows.DragDropEffects.None;
        }
    }
}
