using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Milabex.Core
{
    /// <summary>
    /// Extension methods of the WPF visual tree and windows.
    /// </summary>
    public static class VisualExtensions
    {
        /// <summary>
        /// Places the window in the middle of the owner window.
        /// </summary>
        public static void CenterOnWindow(this Window window, Window owner)
        {
            if (owner == null)
                return;
            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// The descendants of the element in the visual tree that are a T, depth first.
        /// </summary>
        public static IEnumerable<T> GetVisualDescendents<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var match = child as T;
                if (match != null)
                    yield return match;
                foreach (var descendant in GetVisualDescendents<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The nearest ancestor of the element in the visual tree that is a T, or null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                var match = parent as T;
                if (match != null)
                    return match;
            }
            return null;
        }
    }
}
