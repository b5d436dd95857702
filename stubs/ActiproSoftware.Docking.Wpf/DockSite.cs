// Stand-in for Actipro's DockSite (docking WPF library): a plain tabbed host. It makes a window for each
// item of its document and tool items sources, opens, activates, floats and closes them, and raises the
// window events the shell listens to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockSite : ContentControl, IDockTarget
    {
        public static readonly DependencyProperty DocumentItemsSourceProperty = DependencyProperty.Register(
            "DocumentItemsSource", typeof(IEnumerable), typeof(DockSite),
            new FrameworkPropertyMetadata(null, (d, e) => ((DockSite)d).OnItemsSourceChanged(e, DockingWindowItemType.DocumentWindow)));

        public static readonly DependencyProperty ToolItemsSourceProperty = DependencyProperty.Register(
            "ToolItemsSource", typeof(IEnumerable), typeof(DockSite),
            new FrameworkPropertyMetadata(null, (d, e) => ((DockSite)d).OnItemsSourceChanged(e, DockingWindowItemType.ToolWindow)));

        public static readonly DependencyProperty ItemContainerRetentionModeProperty = DependencyProperty.Register(
            "ItemContainerRetentionMode", typeof(DockingWindowItemContainerRetentionMode), typeof(DockSite),
            new FrameworkPropertyMetadata(DockingWindowItemContainerRetentionMode.Retained));

        /// <summary>The size a window or container takes when it is docked beside others.</summary>
        public static readonly DependencyProperty ControlSizeProperty = DependencyProperty.RegisterAttached(
            "ControlSize", typeof(Size), typeof(DockSite),
            new FrameworkPropertyMetadata(new Size(double.NaN, double.NaN), FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        private readonly List<DocumentWindow> documentWindows = new List<DocumentWindow>();
        private readonly List<ToolWindow> toolWindows = new List<ToolWindow>();
        private readonly Dictionary<object, DockingWindow> itemWindows = new Dictionary<object, DockingWindow>();
        private static readonly Direction[] sides = { Direction.Left, Direction.Right, Direction.Top, Direction.Bottom };

        public DockSite()
        {
            // Template: the four side containers around the content.
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            foreach (var side in sides)
            {
                var container = new FrameworkElementFactory(typeof(ToolWindowContainer), "PART_" + side);
                container.SetValue(side == Direction.Left || side == Direction.Right ? WidthProperty : HeightProperty,
                    side == Direction.Left || side == Direction.Right ? 250.0 : 200.0);
                container.SetValue(DockPanel.DockProperty, (Dock)Enum.Parse(typeof(Dock), side.ToString()));
                panel.AppendChild(container);
            }
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(DockSite)) { VisualTree = panel };
        }

        public event EventHandler<DockingWindowEventArgs> WindowRegistered;
        public event EventHandler<DockingWindowEventArgs> WindowUnregistered;
        public event EventHandler<DockingWindowEventArgs> WindowOpened;
        public event EventHandler<DockingWindowEventArgs> WindowClosing;
        public event EventHandler<DockingWindowEventArgs> WindowClosed;
        public event EventHandler<DockingWindowEventArgs> WindowActivated;
        public event EventHandler<DockingWindowEventArgs> WindowDeactivated;

        public IEnumerable DocumentItemsSource
        {
            get { return (IEnumerable)GetValue(DocumentItemsSourceProperty); }
            set { SetValue(DocumentItemsSourceProperty, value); }
        }

        public IEnumerable ToolItemsSource
        {
            get { return (IEnumerable)GetValue(ToolItemsSourceProperty); }
            set { SetValue(ToolItemsSourceProperty, value); }
        }

        public DockingWindowItemContainerRetentionMode ItemContainerRetentionMode
        {
            get { return (DockingWindowItemContainerRetentionMode)GetValue(ItemContainerRetentionModeProperty); }
            set { SetValue(ItemContainerRetentionModeProperty, value); }
        }

        public IList<DocumentWindow> DocumentWindows
        {
            get { return documentWindows.AsReadOnly(); }
        }

        public IList<ToolWindow> ToolWindows
        {
            get { return toolWindows.AsReadOnly(); }
        }

        public DockingWindow ActiveWindow { get; private set; }

        /// <summary>True while a window is moved or removed, when tab selection must not activate windows.</summary>
        internal bool IsChangingHosts { get; private set; }

        public static Size GetControlSize(DependencyObject obj)
        {
            return (Size)obj.GetValue(ControlSizeProperty);
        }

        public static void SetControlSize(DependencyObject obj, Size value)
        {
            obj.SetValue(ControlSizeProperty, value);
        }

        /// <summary>
        /// The open window that becomes active when the given one closes: its next tab, else its previous
        /// one, in the same host; null if none.
        /// </summary>
        public DockingWindow FindNextDocument(DockingWindow window)
        {
            TabControl host = window?.Host;
            if (host == null)
                return null;
            var tabs = host.Items.OfType<DockingWindow>().ToList();
            int index = tabs.IndexOf(window);
            if (index + 1 < tabs.Count)
                return tabs[index + 1];
            return index > 0 ? tabs[index - 1] : null;
        }

        /// <summary>Called for each window made for an item, before it is registered.</summary>
        protected virtual void PrepareContainerForItemOverride(DockingWindow element, object item, DockingWindowItemType type)
        {
            if (element.Title == null && BindingOperations.GetBinding(element, DockingWindow.TitleProperty) == null && item != null
                && item.GetType().GetProperty("Title") != null)
                element.SetBinding(DockingWindow.TitleProperty, new Binding("Title"));
        }

        #region Items

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e, DockingWindowItemType type)
        {
            if (e.OldValue is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= type == DockingWindowItemType.DocumentWindow ? (NotifyCollectionChangedEventHandler)OnDocumentItemsChanged : OnToolItemsChanged;
            if (e.OldValue is IEnumerable oldItems)
                foreach (object item in oldItems.Cast<object>().ToList())
                    UnregisterItem(item);
            if (e.NewValue is IEnumerable newItems)
                foreach (object item in newItems)
                    RegisterItem(item, type);
            if (e.NewValue is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += type == DockingWindowItemType.DocumentWindow ? (NotifyCollectionChangedEventHandler)OnDocumentItemsChanged : OnToolItemsChanged;
        }

        private void OnDocumentItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnItemsChanged((IEnumerable)sender, e, DockingWindowItemType.DocumentWindow);
        }

        private void OnToolItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnItemsChanged((IEnumerable)sender, e, DockingWindowItemType.ToolWindow);
        }

        private void OnItemsChanged(IEnumerable source, NotifyCollectionChangedEventArgs e, DockingWindowItemType type)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                var items = source.Cast<object>().ToList();
                foreach (var pair in itemWindows.Where(p => (p.Value is DocumentWindow) == (type == DockingWindowItemType.DocumentWindow)).ToList())
                    if (!items.Contains(pair.Key))
                        UnregisterItem(pair.Key);
                foreach (object item in items)
                    RegisterItem(item, type);
                return;
            }
            if (e.OldItems != null)
                foreach (object item in e.OldItems)
                    UnregisterItem(item);
            if (e.NewItems != null)
                foreach (object item in e.NewItems)
                    RegisterItem(item, type);
        }

        private void RegisterItem(object item, DockingWindowItemType type)
        {
            if (item == null || itemWindows.ContainsKey(item))
                return;
            DockingWindow window = type == DockingWindowItemType.DocumentWindow ? (DockingWindow)new DocumentWindow() : new ToolWindow();
            window.DockSite = this;
            window.IsContainerForItem = true;
            window.DataContext = item;
            PrepareContainerForItemOverride(window, item, type);
            itemWindows[item] = window;
            if (window is DocumentWindow document)
                documentWindows.Add(document);
            else
                toolWindows.Add((ToolWindow)window);
            WindowRegistered?.Invoke(this, new DockingWindowEventArgs(window));
        }

        private void UnregisterItem(object item)
        {
            DockingWindow window;
            if (item == null || !itemWindows.TryGetValue(item, out window))
                return;
            CloseWindow(window);
            itemWindows.Remove(item);
            if (window is DocumentWindow document)
                documentWindows.Remove(document);
            else
                toolWindows.Remove((ToolWindow)window);
            WindowUnregistered?.Invoke(this, new DockingWindowEventArgs(window));
            window.DockSite = null;
        }

        #endregion

        #region Window operations (called by the windows)

        internal ToolWindowContainer GetSideContainer(Direction side)
        {
            ApplyTemplate();
            return (ToolWindowContainer)GetTemplateChild("PART_" + side);
        }

        private TabbedMdiHost FindDocumentHost(object element)
        {
            if (element is TabbedMdiHost host)
                return host;
            if (!(element is DependencyObject d))
                return null;
            foreach (object child in LogicalTreeHelper.GetChildren(d))
            {
                host = FindDocumentHost(child);
                if (host != null)
                    return host;
            }
            return null;
        }

        internal void OpenWindow(DockingWindow window)
        {
            if (window.IsOpen)
                return;
            TabControl host = window.Host;
            if (host == null)
            {
                if (window is DocumentWindow)
                {
                    if (Content == null)
                        Content = new TabbedMdiHost();
                    host = FindDocumentHost(Content) ?? throw new InvalidOperationException("The dock site holds no TabbedMdiHost for documents.");
                }
                else
                {
                    host = GetSideContainer(Direction.Right);
                }
                MoveWindow(window, host);
                return;
            }
            window.IsOpen = true;
            WindowOpened?.Invoke(this, new DockingWindowEventArgs(window));
        }

        /// <summary>Puts the window into the given tab host, opening it if it was closed.</summary>
        internal void MoveWindow(DockingWindow window, TabControl host)
        {
            TabControl oldHost = window.Host;
            if (oldHost != host)
            {
                IsChangingHosts = true;
                try
                {
                    oldHost?.Items.Remove(window);
                    host.Items.Add(window);
                }
                finally
                {
                    IsChangingHosts = false;
                }
                CloseEmptyFloatingWindow(oldHost);
                SizeSideContainer(window, host);
            }
            if (!window.IsOpen)
            {
                window.IsOpen = true;
                WindowOpened?.Invoke(this, new DockingWindowEventArgs(window));
            }
        }

        private void SizeSideContainer(DockingWindow window, TabControl host)
        {
            var side = sides.FirstOrDefault(d => GetSideContainer(d) == host);
            Size size = GetControlSize(window);
            if ((side == Direction.Left || side == Direction.Right) && size.Width > 0)
                host.Width = size.Width;
            else if ((side == Direction.Top || side == Direction.Bottom) && size.Height > 0)
                host.Height = size.Height;
        }

        internal void FloatWindow(ToolWindow window, Size size)
        {
            var container = new ToolWindowContainer();
            var floating = new Window
            {
                Title = window.Title,
                Width = size.Width > 0 ? size.Width : 300,
                Height = size.Height > 0 ? size.Height : 300,
                Content = container,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false
            };
            Window owner = Window.GetWindow(this);
            if (owner != null && owner.IsLoaded)
                floating.Owner = owner;
            MoveWindow(window, container);
            floating.Closing += (s, e) =>
            {
                foreach (var left in container.Items.OfType<DockingWindow>().ToList())
                    left.Close();
            };
            floating.Show();
        }

        private static void CloseEmptyFloatingWindow(TabControl host)
        {
            if (host != null && !host.HasItems && host.Parent is Window floating)
                floating.Close();
        }

        internal void ActivateWindow(DockingWindow window, bool focus)
        {
            if (!window.IsOpen)
                return;
            if (window.Host != null && window.Host.SelectedItem != window)
                window.Host.SelectedItem = window;
            if (focus)
            {
                (window.Host?.Parent as Window)?.Activate();
                (window.Content as UIElement)?.Focus();
            }
            DockingWindow old = ActiveWindow;
            if (old == window)
                return;
            ActiveWindow = window;
            if (old != null)
                WindowDeactivated?.Invoke(this, new DockingWindowEventArgs(old));
            WindowActivated?.Invoke(this, new DockingWindowEventArgs(window));
        }

        internal void CloseWindow(DockingWindow window)
        {
            if (!window.IsOpen)
                return;
            WindowClosing?.Invoke(this, new DockingWindowEventArgs(window));
            DockingWindow next = FindNextDocument(window);
            TabControl host = window.Host;
            window.IsOpen = false;
            IsChangingHosts = true;
            try
            {
                host?.Items.Remove(window);
            }
            finally
            {
                IsChangingHosts = false;
            }
            bool wasActive = ActiveWindow == window;
            if (wasActive)
                ActiveWindow = null;
            WindowClosed?.Invoke(this, new DockingWindowEventArgs(window));
            CloseEmptyFloatingWindow(host);
            if (wasActive && next != null && next.IsOpen)
                ActivateWindow(next, false);
        }

        #endregion
    }
}
