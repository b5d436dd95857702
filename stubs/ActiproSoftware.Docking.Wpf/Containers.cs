// Stand-in for Actipro's docking containers (docking WPF library): plain panels and tab hosts.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Lays its children side by side (Horizontal) or one above the other (Vertical). When one child
    /// holds the workspace, the others keep their control size (<see cref="DockSite.SetControlSize"/>,
    /// else 250 x 200) and that child takes the rest; otherwise the children share the space evenly.
    /// Collapsed children and splits with nothing visible take no space.
    /// </summary>
    public class SplitContainer : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(SplitContainer),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private const double DefaultWidth = 250, DefaultHeight = 200;

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        internal bool HasVisibleContent
        {
            get { return InternalChildren.Cast<UIElement>().Any(IsShown); }
        }

        internal bool HoldsWorkspace
        {
            get { return InternalChildren.Cast<UIElement>().Any(HoldsWorkspaceElement); }
        }

        private static bool IsShown(UIElement child)
        {
            if (child.Visibility == Visibility.Collapsed)
                return false;
            var split = child as SplitContainer;
            return split == null || split.HasVisibleContent;
        }

        private static bool HoldsWorkspaceElement(UIElement child)
        {
            return child is Workspace || child is TabbedMdiHost || (child as SplitContainer)?.HoldsWorkspace == true;
        }

        private double[] Lengths(Size size)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double total = horizontal ? size.Width : size.Height;
            var children = InternalChildren.Cast<UIElement>().ToArray();
            var lengths = new double[children.Length];
            var shown = children.Select(IsShown).ToArray();
            var fill = children.Select((c, i) => shown[i] && HoldsWorkspaceElement(c)).ToArray();
            if (!fill.Any(f => f))
                fill = shown;
            double fixedLength = 0;
            for (int i = 0; i < children.Length; i++)
            {
                if (!shown[i] || fill[i])
                    continue;
                Size controlSize = DockSite.GetControlSize(children[i]);
                double length = horizontal ? controlSize.Width : controlSize.Height;
                if (double.IsNaN(length) || length <= 0)
                    length = horizontal ? DefaultWidth : DefaultHeight;
                lengths[i] = length;
                fixedLength += length;
            }
            int fillCount = fill.Count(f => f);
            if (double.IsInfinity(total))
                total = fixedLength + fillCount * (horizontal ? DefaultWidth : DefaultHeight);
            double scale = fixedLength > total ? total / fixedLength : 1;
            double rest = Math.Max(0, total - fixedLength * scale);
            for (int i = 0; i < children.Length; i++)
                lengths[i] = fill[i] ? rest / fillCount : lengths[i] * scale;
            return lengths;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double[] lengths = Lengths(availableSize);
            double across = 0, along = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(horizontal ? new Size(lengths[i], availableSize.Height) : new Size(availableSize.Width, lengths[i]));
                across = Math.Max(across, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
                along += lengths[i];
            }
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double[] lengths = Lengths(finalSize);
            double offset = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                InternalChildren[i].Arrange(horizontal
                    ? new Rect(offset, 0, lengths[i], finalSize.Height)
                    : new Rect(0, offset, finalSize.Width, lengths[i]));
                offset += lengths[i];
            }
            return finalSize;
        }
    }

    /// <summary>The area of a dock site that holds the documents.</summary>
    public class Workspace : ContentControl
    {
    }

    /// <summary>Base of the tab hosts: a tab selected by the user activates its window.</summary>
    public abstract class DockingTabHost : TabControl, IDockTarget
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var window = SelectedItem as DockingWindow;
            if (window != null && window.IsOpen && window.DockSite != null && !window.DockSite.IsChangingHosts)
                window.DockSite.ActivateWindow(window, false);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            var window = SelectedItem as DockingWindow;
            if (window != null && window.IsOpen && window.DockSite != null && !window.DockSite.IsChangingHosts)
                window.DockSite.ActivateWindow(window, false);
        }
    }

    /// <summary>Shows the document windows as tabs.</summary>
    public class TabbedMdiHost : DockingTabHost
    {
    }

    /// <summary>Shows tool windows as tabs; it takes no space while it holds none.</summary>
    public class ToolWindowContainer : DockingTabHost
    {
        public ToolWindowContainer()
        {
            Visibility = Visibility.Collapsed;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            Visibility = HasItems ? Visibility.Visible : Visibility.Collapsed;
            for (var parent = VisualTreeHelper.GetParent(this); parent != null; parent = VisualTreeHelper.GetParent(parent))
                (parent as SplitContainer)?.InvalidateMeasure();
        }
    }
}
