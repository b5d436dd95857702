/*
 * Drag source for a list box: a drag moves the list box's selected item as the drag data, and the
 * drop callback does nothing.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    using System.Windows;
    using System.Windows.Controls;
    using Milabex.WPF.DragDrop;

    public class GateDragHandler : IDragSource
    {
        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            ListBox listBox = dragInfo.VisualSource as ListBox;

            dragInfo.Effects = DragDropEffects.Move;
            dragInfo.Data = listBox.SelectedItem;
        }
    }
}
