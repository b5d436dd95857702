using System.Collections;
using System.Windows;

namespace Milabex.WPF.DragDrop
{
    /// <summary>
    /// Decides what a drag from a source element carries.
    /// </summary>
    public interface IDragSource
    {
        /// <summary>Sets dragInfo.Data and dragInfo.Effects; no drag starts while Effects is None.</summary>
        void StartDrag(IDragInfo dragInfo);

        /// <summary>Called after the dragged data was dropped on a target.</summary>
        void Dropped(IDropInfo dropInfo);
    }

    /// <summary>
    /// Decides what a drop on a target element does.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>Sets dropInfo.Effects: None refuses the drop.</summary>
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDragInfo
    {
        /// <summary>The dragged data.</summary>
        object Data { get; set; }

        DragDropEffects Effects { get; set; }

        /// <summary>The element the drag started on.</summary>
        UIElement VisualSource { get; }

        /// <summary>The item (of an items control) the drag started on, or the element's data context.</summary>
        object SourceItem { get; }

        /// <summary>The items of the items control the drag started on, or null.</summary>
        IEnumerable SourceCollection { get; }
    }

    public interface IDropInfo
    {
        /// <summary>The dragged data.</summary>
        object Data { get; }

        /// <summary>The item (of an items control) under the mouse, or null.</summary>
        object TargetItem { get; }

        /// <summary>The items of the target items control, or null.</summary>
        IEnumerable TargetCollection { get; }

        /// <summary>Where in TargetCollection the data would be inserted.</summary>
        int InsertIndex { get; }

        /// <summary>The mouse position relative to the target element.</summary>
        Point DropPosition { get; }

        DragDropEffects Effects { get; set; }

        IDragInfo DragInfo { get; }
    }
}
