// Stand-in for Actipro's docking windows (docking WPF library): each window is a tab of a plain tab host.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// A window of a dock site, shown as a tab (header: title and a close button) in a document host,
    /// a tool window container or a floating window.
    /// </summary>
    public abstract class DockingWindow : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(DockingWindow), new FrameworkPropertyMetadata(null));

        protected DockingWindow()
        {
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = this });
            var close = new Button { Content = "\u00D7", Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(6, 0, 0, 0), Focusable = false };
            close.Click += (s, e) => Close();
            DockPanel.SetDock(close, Dock.Right);
            var header = new DockPanel();
            header.Children.Add(close);
            header.Children.Add(title);
            Header = header;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>True when the dock site created this window for an item of its items sources.</summary>
        public bool IsContainerForItem { get; internal set; }

        public bool IsOpen { get; internal set; }

        /// <summary>The dock site that registered this window.</summary>
        public DockSite DockSite { get; internal set; }

        /// <summary>The tab host that shows this window, or null.</summary>
        internal TabControl Host
        {
            get { return Parent as TabControl; }
        }

        public void Open()
        {
            if (!IsOpen && DockSite != null)
                DockSite.OpenWindow(this);
        }

        public void Activate()
        {
            Activate(true);
        }

        public void Activate(bool focus)
        {
            if (DockSite == null)
                return;
            if (!IsOpen)
                DockSite.OpenWindow(this);
            DockSite.ActivateWindow(this, focus);
        }

        public void Close()
        {
            if (IsOpen && DockSite != null)
                DockSite.CloseWindow(this);
        }
    }

    public class DocumentWindow : DockingWindow
    {
        /// <summary>The document host that shows this window.</summary>
        public TabbedMdiHost ParentContainer
        {
            get { return Host as TabbedMdiHost; }
        }
    }

    public class ToolWindow : DockingWindow, IDockTarget
    {
        /// <summary>
        /// Docks this window: Content joins the target's tabs; another direction puts it on that side
        /// of the dock site (this plain host does not split containers).
        /// </summary>
        public void Dock(IDockTarget target, Direction direction)
        {
            if (DockSite == null)
                return;
            TabControl host = null;
            if (direction == Direction.Content)
            {
                if (target is ToolWindow other)
                    host = other.Host;
                else
                    host = target as TabControl;
            }
            if (host == null)
                host = DockSite.GetSideContainer(direction == Direction.Content || direction == Direction.None ? Direction.Right : direction);
            DockSite.MoveWindow(this, host);
        }

        /// <summary>This plain host has no auto-hide: the window docks on that side of the dock site.</summary>
        public void AutoHide(Direction side)
        {
            Dock(DockSite, side);
        }

        /// <summary>Shows this window in a floating window of the given size.</summary>
        public void Float(Size size)
        {
            if (DockSite != null)
                DockSite.FloatWindow(this, size);
        }
    }
}
