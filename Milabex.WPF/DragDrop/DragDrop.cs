using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Milabex.WPF.DragDrop
{
    internal class DragInfo : IDragInfo
    {
        public object Data { get; set; }
        public DragDropEffects Effects { get; set; }
        public UIElement VisualSource { get; set; }
        public object SourceItem { get; set; }
        public IEnumerable SourceCollection { get; set; }
        public Point DragStartPosition { get; set; }
    }

    internal class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public object TargetItem { get; set; }
        public IEnumerable TargetCollection { get; set; }
        public int InsertIndex { get; set; }
        public Point DropPosition { get; set; }
        public DragDropEffects Effects { get; set; }
        public IDragInfo DragInfo { get; set; }
    }

    /// <summary>
    /// Attached behaviour: IsDragSource/IsDropTarget turn drag and drop on for an element (an items control drags
    /// and drops its items); DragHandler/DropHandler hand the decisions to a view model's handler.
    /// </summary>
    public static class DragDrop
    {
        private const string DataFormat = "Milabex.WPF.DragDrop";
        private static DragInfo pendingDrag;
        private static DragInfo currentDrag;
        private static DropInfo lastDrop;

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDragSourceChanged));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));
        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));
        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target) { return (bool)target.GetValue(IsDragSourceProperty); }
        public static void SetIsDragSource(UIElement target, bool value) { target.SetValue(IsDragSourceProperty, value); }
        public static bool GetIsDropTarget(UIElement target) { return (bool)target.GetValue(IsDropTargetProperty); }
        public static void SetIsDropTarget(UIElement target, bool value) { target.SetValue(IsDropTargetProperty, value); }
        public static IDragSource GetDragHandler(UIElement target) { return (IDragSource)target.GetValue(DragHandlerProperty); }
        public static void SetDragHandler(UIElement target, IDragSource value) { target.SetValue(DragHandlerProperty, value); }
        public static IDropTarget GetDropHandler(UIElement target) { return (IDropTarget)target.GetValue(DropHandlerProperty); }
        public static void SetDropHandler(UIElement target, IDropTarget value) { target.SetValue(DropHandlerProperty, value); }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= OnDragSourceMouseDown;
            element.PreviewMouseMove -= OnDragSourceMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnDragSourceMouseDown;
                element.PreviewMouseMove += OnDragSourceMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragEnter -= OnDragOver;
            element.PreviewDragOver -= OnDragOver;
            element.PreviewDrop -= OnDrop;
            if ((bool)e.NewValue)
            {
                element.PreviewDragEnter += OnDragOver;
                element.PreviewDragOver += OnDragOver;
                element.PreviewDrop += OnDrop;
            }
        }

        private static void OnDragSourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            var itemsControl = element as ItemsControl;
            var item = GetItemAt(element, e.OriginalSource as DependencyObject);
            pendingDrag = new DragInfo
            {
                VisualSource = element,
                SourceItem = item ?? (element is FrameworkElement ? ((FrameworkElement)element).DataContext : null),
                SourceCollection = itemsControl != null ? itemsControl.ItemsSource ?? itemsControl.Items : null,
                DragStartPosition = e.GetPosition(element)
            };
        }

        private static void OnDragSourceMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (pendingDrag == null || pendingDrag.VisualSource != element || e.LeftButton != MouseButtonState.Pressed)
                return;

            Vector moved = e.GetPosition(element) - pendingDrag.DragStartPosition;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            var dragInfo = pendingDrag;
            pendingDrag = null;
            var handler = GetDragHandler(element);
            if (handler != null)
            {
                handler.StartDrag(dragInfo);
            }
            else
            {
                dragInfo.Data = dragInfo.SourceItem;
                dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
            }
            if (dragInfo.Effects == DragDropEffects.None || dragInfo.Data == null)
                return;

            currentDrag = dragInfo;
            lastDrop = null;
            try
            {
                var result = System.Windows.DragDrop.DoDragDrop(element, new DataObject(DataFormat, dragInfo.Data), dragInfo.Effects);
                if (result != DragDropEffects.None && lastDrop != null && handler != null)
                    handler.Dropped(lastDrop);
            }
            finally
            {
                currentDrag = null;
            }
        }

        private static DropInfo CreateDropInfo(UIElement element, DragEventArgs e)
        {
            var itemsControl = element as ItemsControl;
            var dropInfo = new DropInfo
            {
                Data = e.Data.GetDataPresent(DataFormat) ? e.Data.GetData(DataFormat) : null,
                DropPosition = e.GetPosition(element),
                DragInfo = currentDrag,
                Effects = e.AllowedEffects
            };
            if (itemsControl != null)
            {
                dropInfo.TargetCollection = itemsControl.ItemsSource ?? itemsControl.Items;
                dropInfo.InsertIndex = itemsControl.Items.Count;
                var container = GetContainerAt(itemsControl, e.OriginalSource as DependencyObject);
                if (container != null)
                {
                    var owner = ItemsControl.ItemsControlFromItemContainer(container);
                    dropInfo.TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
                    int index = owner.ItemContainerGenerator.IndexFromContainer(container);
                    var inContainer = e.GetPosition(container);
                    dropInfo.InsertIndex = inContainer.Y > container.RenderSize.Height / 2 ? index + 1 : index;
                }
            }
            return dropInfo;
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var dropInfo = CreateDropInfo(element, e);
            var handler = GetDropHandler(element);
            if (handler != null)
                handler.DragOver(dropInfo);
            else if (dropInfo.Data == null)
                dropInfo.Effects = DragDropEffects.None;
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var dropInfo = CreateDropInfo(element, e);
            var handler = GetDropHandler(element);
            if (handler != null)
            {
                handler.DragOver(dropInfo);
                if (dropInfo.Effects != DragDropEffects.None)
                    handler.Drop(dropInfo);
            }
            e.Effects = dropInfo.Effects;
            lastDrop = dropInfo;
            e.Handled = true;
        }

        private static object GetItemAt(UIElement element, DependencyObject source)
        {
            var itemsControl = element as ItemsControl;
            if (itemsControl == null)
                return null;
            var container = GetContainerAt(itemsControl, source);
            return container == null ? null : ItemsControl.ItemsControlFromItemContainer(container).ItemContainerGenerator.ItemFromContainer(container);
        }

        /// <summary>
        /// The item container (of the items control, or of a nested one such as a tree view's) that holds the source element.
        /// </summary>
        private static UIElement GetContainerAt(ItemsControl itemsControl, DependencyObject source)
        {
            for (var node = source; node != null && node != itemsControl; node = node is Visual ? VisualTreeHelper.GetParent(node) : LogicalTreeHelper.GetParent(node))
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(node);
                if (owner != null && (owner == itemsControl || itemsControl is TreeView))
                    return node as UIElement;
            }
            return null;
        }
    }
}
