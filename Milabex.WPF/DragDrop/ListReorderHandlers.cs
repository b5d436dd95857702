using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;

namespace Milabex.WPF.DragDrop
{
    /// <summary>
    /// Drags an item of type T out of a list, to reorder it with <see cref="ListReorderDropHandler{T}"/>.
    /// </summary>
    public class ListReorderDragHandler<T> : IDragSource
    {
        public void StartDrag(IDragInfo dragInfo)
        {
            if (dragInfo.SourceItem is T)
            {
                dragInfo.Data = dragInfo.SourceItem;
                dragInfo.Effects = DragDropEffects.Move;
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

    /// <summary>
    /// Moves an item of type T to the drop position within the same list, then calls the completion callback.
    /// </summary>
    public class ListReorderDropHandler<T> : IDropTarget
    {
        private readonly Action onDropComplete;

        public ListReorderDropHandler(Action onDropComplete)
        {
            this.onDropComplete = onDropComplete;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            var list = dropInfo.TargetCollection as IList;
            dropInfo.Effects = dropInfo.Data is T && list != null && list.Contains(dropInfo.Data)
                ? DragDropEffects.Move
                : DragDropEffects.None;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var list = dropInfo.TargetCollection as IList;
            if (!(dropInfo.Data is T) || list == null)
                return;

            int oldIndex = list.IndexOf(dropInfo.Data);
            if (oldIndex < 0)
                return;
            int newIndex = dropInfo.InsertIndex > oldIndex ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            newIndex = System.Math.Max(0, System.Math.Min(newIndex, list.Count - 1));

            if (newIndex != oldIndex)
            {
                var observable = list as ObservableCollection<T>;
                if (observable != null)
                {
                    observable.Move(oldIndex, newIndex);
                }
                else
                {
                    list.RemoveAt(oldIndex);
                    list.Insert(newIndex, dropInfo.Data);
                }
            }

            if (onDropComplete != null)
                onDropComplete();
        }
    }
}
