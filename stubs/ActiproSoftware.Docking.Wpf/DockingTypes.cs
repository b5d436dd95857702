// Stand-in for Actipro's docking types (docking WPF library): directions, item kinds, dock targets and event args.
using System;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>Where a window docks against its target; Content joins the target's tabs.</summary>
    public enum Direction
    {
        None,
        Content,
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>The kind of window a dock site creates for an item of its items sources.</summary>
    public enum DockingWindowItemType
    {
        DocumentWindow,
        ToolWindow
    }

    /// <summary>Whether a dock site keeps the window of an item after the window is closed.</summary>
    public enum DockingWindowItemContainerRetentionMode
    {
        None,
        Retained
    }

    /// <summary>Something a tool window can dock against.</summary>
    public interface IDockTarget
    {
    }

    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.Docking.Animation
{
    // Named by a `using` line only.
    internal static class NamespaceMarker { }
}
