/*
 * Keeps the view-model layer in step with a docking site. Setting the IsManaged attached property
 * to true hooks static handlers onto the site's load and window events, and false unhooks them.
 * Generated windows are opened and placed by their view model's dock group and default location,
 * and this waits until the site has loaded. Window lifecycle changes are published as tool or
 * document events through the event aggregator obtained from ServiceManager. Static maps from view
 * model to window let the ActiveDocument and ActiveTool attached properties activate windows. All
 * of this state is static and shared by every managed site.
 */
namespace ZENRITIX.Core.WPF
{
    using Core.Events;
    using Milabex.Core;
    using Milabex.WPF.Core;
    using Milabex.WPF.Services;
    using ZENRITIX.Core.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public static class DockSiteViewModelBehavior
    {
        #region Static

        #region "Public"

        /// <summary>
        /// The callback runs only when the value changes, so setting true twice does not attach the
        /// handlers twice. The default of false leaves a site unhooked.
        /// </summary>
        public static readonly DependencyProperty IsManagedProperty = DependencyProperty.RegisterAttached(
        "IsManaged", typeof(bool), typeof(DockSiteViewModelBehavior),
        new FrameworkPropertyMetadata(false, OnIsManagedPropertyValueChanged));

        /// <summary>
        /// Throws ArgumentNullException for a null site; otherwise returns the stored flag, which
        /// is false unless set.
        /// </summary>
        public static bool GetIsManaged(global::ActiproSoftware.Windows.Controls.Docking.DockSite obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (bool)obj.GetValue(IsManagedProperty);
        }

        public static void SetIsManaged(global::ActiproSoftware.Windows.Controls.Docking.DockSite obj,
        bool value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(IsManagedProperty, value);
        }

        private static void OnIsManagedPropertyValueChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite =
            d as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            if (dockSite == null)
                return;

            // True subscribes every handler and false removes the same set. Because the handlers
            // are static methods, removal matches the delegates added earlier. Objects that are
            // not a DockSite were already ignored above.
            if ((bool)e.NewValue)
            {
                dockSite.Loaded += OnDockSiteLoaded;

                dockSite.WindowRegistered += OnDockSiteWindowRegistered;
                dockSite.WindowUnregistered += OnDockSiteWindowUnregistered;
                dockSite.WindowOpened += OnWindowOpened;
                dockSite.WindowClosing += OnWindowClosing;
                dockSite.WindowClosed += OnWindowClosed;
                dockSite.WindowActivated += OnWindowActivated;
                dockSite.WindowDeactivated += OnWindowDeactivated;
            }
            else
            {
                dockSite.Loaded -= OnDockSiteLoaded;

                dockSite.WindowRegistered -= OnDockSiteWindowRegistered;
                dockSite.WindowUnregistered -= OnDockSiteWindowUnregistered;
                dockSite.WindowOpened -= OnWindowOpened;
                dockSite.WindowClosing -= OnWindowClosing;
                dockSite.WindowClosed -= OnWindowClosed;
                dockSite.WindowActivated -= OnWindowActivated;
                dockSite.WindowDeactivated -= OnWindowDeactivated;
            }
        }

        /// <summary>
        /// Returns the first tool window in the site whose ToolItemViewModel has the given dock
        /// group. It returns null for a null site, a null or empty group, or no match. The result
        /// can be the very window being placed, which OpenDockingWindow excludes.
        /// </summary>
        private static global::ActiproSoftware.Windows.Controls.Docking.ToolWindow GetToolWindow(global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite,
                    string dockGroup)
        {
            if (dockSite != null && !string.IsNullOrEmpty(dockGroup))
            {
                foreach (global::ActiproSoftware.Windows.Controls.Docking.ToolWindow toolWindow in dockSite.ToolWindows)
                {
                    ToolItemViewModel viewModel = toolWindow.DataContext as ToolItemViewModel;
                    if (viewModel != null && viewModel.DockGroup == dockGroup)
                        return toolWindow;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens the windows that registration queued while this site had not yet loaded; windows
        /// queued for other managed sites stay in the shared list.
        /// </summary>
        private static void OnDockSiteLoaded(object sender, RoutedEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite = sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            if (dockSite == null)
                return;

            // The filtered entries are copied with ToList before the loop, so removing them from
            // windowsPendingOpen does not disturb the enumeration.
            foreach (global::ActiproSoftware.Windows.Controls.Docking.DockingWindow dockingWindow in windowsPendingOpen.Where(w => w.DockSite == dockSite).ToList())
            {
                windowsPendingOpen.Remove(dockingWindow);
                OpenDockingWindow(dockSite, dockingWindow);
            }
        }

        /// <summary>
        /// For tools, publishes an opened event. For documents, it first announces deactivation of
        /// the previously active document, then records the new one as active and publishes Opened,
        /// so subscribers see Deactivated(old) before Opened(new). Windows whose DataContext is not
        /// a DockingItemViewModel raise nothing.
        /// </summary>
        private static void OnWindowOpened(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite =
            sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            DockingItemViewModel viewModel = e.Window.DataContext as DockingItemViewModel;

            if (dockSite == null || viewModel == null)
                return;

            var eventAggregator = ServiceManager.GetService<IEventAggregator>();

            if (viewModel is ToolItemViewModel)
            {
                eventAggregator.GetEvent<ToolItemOpenedEvent>()
                    .Publish(new ToolItemEventArgs((ToolItemViewModel)viewModel));
            }
            else if (viewModel is DocumentItemViewModel)
            {
                if (activeDocument != null)
                {
                    eventAggregator.GetEvent<DocumentItemDeactivatedEvent>()
                        .Publish(new DocumentItemEventArgs((DocumentItemViewModel)activeDocument));
                }

                activeDocument = (DocumentItemViewModel)viewModel;

                eventAggregator.GetEvent<DocumentItemOpenedEvent>()
                    .Publish(new DocumentItemEventArgs((DocumentItemViewModel)viewModel));
            }
        }

        /// <summary>
        /// Tool activations are published every time. A document activation is published only when
        /// the document differs from activeDocument, so re-activating the current document, or
        /// activating one that OnWindowOpened already recorded, publishes nothing.
        /// </summary>
        private static void OnWindowActivated(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite =
            sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            DockingItemViewModel viewModel = e.Window.DataContext as DockingItemViewModel;

            if (dockSite == null || viewModel == null)
                return;

            var eventAggregator = ServiceManager.GetService<IEventAggregator>();

            if (viewModel is ToolItemViewModel)
            {
                eventAggregator.GetEvent<ToolItemActivatedEvent>()
                    .Publish(new ToolItemEventArgs((ToolItemViewModel)viewModel));
            }
            else if (viewModel is DocumentItemViewModel && viewModel != activeDocument)
            {
                if (activeDocument != null)
                {
                    eventAggregator.GetEvent<DocumentItemDeactivatedEvent>()
                        .Publish(new DocumentItemEventArgs((DocumentItemViewModel)activeDocument));
                }

                activeDocument = (DocumentItemViewModel)viewModel;

                eventAggregator.GetEvent<DocumentItemActivatedEvent>()
                    .Publish(new DocumentItemEventArgs((DocumentItemViewModel)viewModel));
            }
        }

        /// <summary>
        /// Only tools get a deactivated event here. A document's deactivation is published from
        /// OnWindowOpened or OnWindowActivated when another document takes over.
        /// </summary>
        private static void OnWindowDeactivated(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite =
            sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            DockingItemViewModel viewModel = e.Window.DataContext as DockingItemViewModel;

            if (dockSite == null || viewModel == null)
                return;

            var eventAggregator = ServiceManager.GetService<IEventAggregator>();

            if (viewModel is ToolItemViewModel)
            {
                eventAggregator.GetEvent<ToolItemDeactivatedEvent>()
                    .Publish(new ToolItemEventArgs((ToolItemViewModel)viewModel));
            }
        }

        private static void OnWindowClosing(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite =
            sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            DockingItemViewModel viewModel = e.Window.DataContext as DockingItemViewModel;

            if (dockSite == null || viewModel == null)
                return;

            var eventAggregator = ServiceManager.GetService<IEventAggregator>();

            if (viewModel is ToolItemViewModel)
            {
                eventAggregator.GetEvent<ToolItemClosingEvent>()
                    .Publish(new ToolItemEventArgs((ToolItemViewModel)viewModel));
            }
            else if (viewModel is DocumentItemViewModel)
            {
                eventAggregator.GetEvent<DocumentItemClosingEvent>()
                    .Publish(new DocumentItemEventArgs((DocumentItemViewModel)viewModel));
            }

            // The site's choice of next document is captured while the closing window is still
            // present, for OnWindowClosed to announce. It is recorded for tool windows as well as
            // documents.
            nextDocument = dockSite.FindNextDocument(e.Window);
        }

        private static void OnWindowClosed(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite =
            sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            DockingItemViewModel viewModel = e.Window.DataContext as DockingItemViewModel;

            if (dockSite == null || viewModel == null)
                return;

            var eventAggregator = ServiceManager.GetService<IEventAggregator>();

            if (viewModel is ToolItemViewModel)
            {
                eventAggregator.GetEvent<ToolItemClosedEvent>()
                    .Publish(new ToolItemEventArgs((ToolItemViewModel)viewModel));
                // Dropping the entry means ActiveTool can no longer activate this window.
                toolWindowModelMap.Remove(viewModel);
            }
            else if (viewModel is DocumentItemViewModel)
            {
                eventAggregator.GetEvent<DocumentItemClosedEvent>()
                    .Publish(new DocumentItemEventArgs((DocumentItemViewModel)viewModel));
                // Clearing activeDocument when the closed document was active makes the next
                // activated document differ from it, so that document gets its Activated event.
                documentWindowModelMap.Remove(viewModel);
                if (activeDocument == viewModel)
                    activeDocument = null;
            }

            // After a close, one document is announced as activated, in this priority: the site's
            // current active window if it holds a document, else the document captured in
            // OnWindowClosing, else the first key left in documentWindowModelMap. If no documents
            // are left, nothing is published. activeDocument is not set to the announced document.
            global::ActiproSoftware.Windows.Controls.Docking.DockingWindow activeWindow = dockSite.ActiveWindow;
            if (activeWindow != null && activeWindow.DataContext is DocumentItemViewModel)
            {
                var document = (DocumentItemViewModel)activeWindow.DataContext;
                eventAggregator.GetEvent<DocumentItemActivatedEvent>().Publish(new DocumentItemEventArgs(document));
            }
            else if (nextDocument != null)
            {
                var documentItem = nextDocument.DataContext;
                if (documentItem is DocumentItemViewModel)
                {
                    eventAggregator.GetEvent<DocumentItemActivatedEvent>().Publish(new DocumentItemEventArgs((DocumentItemViewModel)documentItem));
                }
            }
            else
            {
                if (documentWindowModelMap.Count > 0)
                {
                    DockingItemViewModel document = documentWindowModelMap.Keys.First();
                    eventAggregator.GetEvent<DocumentItemActivatedEvent>().Publish(new DocumentItemEventArgs((DocumentItemViewModel)document));
                }
            }

            // Forces a full garbage collection after every close handled here, including closes of
            // tool windows.
            GC.Collect();
        }

        private static void OnDockSiteWindowRegistered(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite = sender as global::ActiproSoftware.Windows.Controls.Docking.DockSite;
            if (dockSite == null)
                return;

            global::ActiproSoftware.Windows.Controls.Docking.DockingWindow dockingWindow = e.Window;
            // Only windows that serve as containers for bound items are handled; other windows are
            // ignored.
            if (dockingWindow == null || !dockingWindow.IsContainerForItem)
                return;

            // A window that is not yet open is placed now, or queued in windowsPendingOpen until
            // OnDockSiteLoaded if the site has not loaded yet.
            if (!dockingWindow.IsOpen)
            {
                if (!dockSite.IsLoaded)
                {
                    windowsPendingOpen.Add(dockingWindow);
                }
                else
                {
                    OpenDockingWindow(dockSite, dockingWindow);
                }
            }

            DockingItemViewModel viewModel =
            e.Window.DataContext as DockingItemViewModel;
            if (dockSite == null || viewModel == null)
                return;

            // The first window registered for a view model is kept, and a later registration for
            // the same view model does not replace it. Lookups use the view model's own equality.
            if (viewModel is ToolItemViewModel)
            {
                if (!toolWindowModelMap.ContainsKey(viewModel))
                    toolWindowModelMap.Add(viewModel, e.Window);
            }
            else if (viewModel is DocumentItemViewModel)
            {
                if (!documentWindowModelMap.ContainsKey(viewModel))
                    documentWindowModelMap.Add(viewModel, e.Window);
            }
        }

        /// <summary>
        /// Drops a queued window that is unregistered before its site loads, so OnDockSiteLoaded
        /// will not open it. The view-model maps are cleaned up only in OnWindowClosed.
        /// </summary>
        private static void OnDockSiteWindowUnregistered(object sender, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            if (!(sender is global::ActiproSoftware.Windows.Controls.Docking.DockSite))
                return;

            global::ActiproSoftware.Windows.Controls.Docking.DockingWindow dockingWindow = e.Window;
            if (dockingWindow == null || !dockingWindow.IsContainerForItem)
                return;

            int index = windowsPendingOpen.IndexOf(dockingWindow);
            if (index != -1)
                windowsPendingOpen.RemoveAt(index);
        }

        /// <summary>
        /// Places a window on first open. Documents are simply opened and activated. A ToolWindow
        /// with a ToolItemViewModel tries, in order: the named container matching its DockGroup,
        /// docked as a tab; a tab beside an existing tool window of the same group; and finally its
        /// default location.
        /// </summary>
        private static void OpenDockingWindow(global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite,
        global::ActiproSoftware.Windows.Controls.Docking.DockingWindow dockingWindow)
        {
            if (dockingWindow is global::ActiproSoftware.Windows.Controls.Docking.DocumentWindow)
            {
                dockingWindow.Open();
                dockingWindow.Activate();
            }
            else
            {
                global::ActiproSoftware.Windows.Controls.Docking.ToolWindow toolWindow = dockingWindow as global::ActiproSoftware.Windows.Controls.Docking.ToolWindow;
                ToolItemViewModel viewModel = dockingWindow.DataContext as ToolItemViewModel;

                if (toolWindow != null && viewModel != null)
                {
                    // Attempt to dock to group specified in view model
                    global::ActiproSoftware.Windows.Controls.Docking.IDockTarget dockTarget = FindDockTarget(dockSite, viewModel.DockGroup);
                    if (dockTarget != null)
                        toolWindow.Dock(dockTarget, global::ActiproSoftware.Windows.Controls.Docking.Direction.Content);
                    else
                    {
                        // Otherwise attempt to dock to a group of tools that have already been opened
                        global::ActiproSoftware.Windows.Controls.Docking.ToolWindow otherGroupToolWindow = GetToolWindow(dockSite, viewModel.DockGroup);
                        // Comparing against toolWindow stops a window from docking into itself
                        // when GetToolWindow finds the window that is being placed.
                        if (otherGroupToolWindow != null && otherGroupToolWindow != toolWindow)
                            toolWindow.Dock(otherGroupToolWindow, global::ActiproSoftware.Windows.Controls.Docking.Direction.Content);
                        else
                        {
                            // Otherwise attempt to dock or float at the default location for the tool window
                            if (viewModel.IsInitiallyAutoHidden)
                                toolWindow.AutoHide(DockConverter.ConvertFromDockLocation(viewModel.DefaultDock));
                            else
                            {
                                // Auto-hidden tools are hidden on their default side and not
                                // activated. Any other tool docks at DefaultDock on the site, or
                                // floats at GetDefaultFloatSize when DefaultDock is Floating, and
                                // is then activated.
                                if (viewModel.DefaultDock != DockLocation.Floating)
                                    toolWindow.Dock(dockSite, DockConverter.ConvertFromDockLocation(viewModel.DefaultDock));
                                else
                                    toolWindow.Float(viewModel.GetDefaultFloatSize());

                                toolWindow.Activate(true);
                            }
                        }
                    }
                }
                else
                {
                    // Reached by non-document windows that are not ToolWindows or have no
                    // ToolItemViewModel; they are opened and activated without any placement.
                    dockingWindow.Open();
                    dockingWindow.Activate();
                }
            }
        }

        /// <summary>
        /// Searches the site's visual tree for a ToolWindowContainer whose Name equals the group
        /// and returns the first match. A null or whitespace name, or no match, gives null. Only
        /// containers already present in the visual tree can be found.
        /// </summary>
        private static global::ActiproSoftware.Windows.Controls.Docking.IDockTarget FindDockTarget(global::ActiproSoftware.Windows.Controls.Docking.DockSite dockSite, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            IEnumerable<global::ActiproSoftware.Windows.Controls.Docking.ToolWindowContainer> toolWindowContainers =
            dockSite.GetVisualDescendents<global::ActiproSoftware.Windows.Controls.Docking.ToolWindowContainer>();
            foreach (global::ActiproSoftware.Windows.Controls.Docking.ToolWindowContainer toolWindowContainer in toolWindowContainers)
            {
                if (toolWindowContainer.Name == name)
                    return toolWindowContainer;
            }

            return null;
        }

        #endregion

        #region "Active Document Attached Property"
        /// <summary>
        /// Returns the stored ActiveDocument cast to DocumentItemViewModel, or null when unset; a
        /// null site throws.
        /// </summary>
        public static DockingItemViewModel GetActiveDocument(global::ActiproSoftware.Windows.Controls.Docking.DockSite obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (DocumentItemViewModel)obj.GetValue(ActiveDocumentProperty);
        }

        public static void SetActiveDocument(global::ActiproSoftware.Windows.Controls.Docking.DockSite obj,
        DocumentItemViewModel value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(ActiveDocumentProperty, value);
        }
        #endregion

        #region "Active Tool Attached Property"
        public static DockingItemViewModel GetActiveTool(global::ActiproSoftware.Windows.Controls.Docking.DockSite obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (ToolItemViewModel)obj.GetValue(ActiveToolProperty);
        }

        public static void SetActiveTool(global::ActiproSoftware.Windows.Controls.Docking.DockSite obj,
        ToolItemViewModel value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(ActiveToolProperty, value);
        }
        #endregion

        #region "Private"
        /// <summary>
        /// Setting ActiveDocument to a document whose window is in documentWindowModelMap activates
        /// that window. Null or an unmapped view model does nothing. Setting the same value again
        /// raises no change, so it does not reactivate the window.
        /// </summary>
        private static void OnActiveDocumentChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            DocumentItemViewModel viewModel = e.NewValue as DocumentItemViewModel;

            if (d == null || viewModel == null)
                return;

            if (documentWindowModelMap.ContainsKey(viewModel))
                documentWindowModelMap[viewModel].Activate();
        }

        /// <summary>
        /// Works like the document case, but looks the window up in toolWindowModelMap.
        /// </summary>
        private static void OnActiveToolChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            ToolItemViewModel viewModel = e.NewValue as ToolItemViewModel;

            if (d == null || viewModel == null)
                return;

            if (toolWindowModelMap.ContainsKey(viewModel))
                toolWindowModelMap[viewModel].Activate();
        }

        #endregion


        #endregion

        #region Fields

        /// <summary>
        /// Tool view models mapped to their windows: filled on registration, emptied on close, and
        /// read by ActiveTool.
        /// </summary>
        private static Dictionary<DockingItemViewModel, global::ActiproSoftware.Windows.Controls.Docking.DockingWindow>
        toolWindowModelMap = new Dictionary<DockingItemViewModel, global::ActiproSoftware.Windows.Controls.Docking.DockingWindow>();
        /// <summary>
        /// Document view models mapped to their windows. Besides serving ActiveDocument, its
        /// remaining keys supply the fallback document announced in OnWindowClosed.
        /// </summary>
        private static Dictionary<DockingItemViewModel, global::ActiproSoftware.Windows.Controls.Docking.DockingWindow>
        documentWindowModelMap = new Dictionary<DockingItemViewModel, global::ActiproSoftware.Windows.Controls.Docking.DockingWindow>();

        /// <summary>
        /// Windows registered before their site loaded and awaiting OnDockSiteLoaded. The list is
        /// shared by all managed sites, so entries are filtered by their DockSite.
        /// </summary>
        private static List<global::ActiproSoftware.Windows.Controls.Docking.DockingWindow> windowsPendingOpen =
        new List<global::ActiproSoftware.Windows.Controls.Docking.DockingWindow>();

        /// <summary>
        /// The last document announced as opened or activated. It decides which document gets the
        /// deactivation event and suppresses repeated activations, and it is cleared when that
        /// document closes.
        /// </summary>
        private static Core.ViewModels.DockingItemViewModel activeDocument;
        /// <summary>
        /// Written in OnWindowClosing and read by the OnWindowClosed call that follows.
        /// </summary>
        private static global::ActiproSoftware.Windows.Controls.Docking.DockingWindow nextDocument;
        #endregion

        private static readonly DependencyProperty ActiveDocumentProperty = DependencyProperty.RegisterAttached(
        "ActiveDocument", typeof(Core.ViewModels.DocumentItemViewModel), typeof(DockSiteViewModelBehavior),
        new FrameworkPropertyMetadata(null, OnActiveDocumentChanged));

        private static readonly DependencyProperty ActiveToolProperty = DependencyProperty.RegisterAttached(
        "ActiveTool", typeof(Core.ViewModels.ToolItemViewModel), typeof(DockSiteViewModelBehavior),
        new FrameworkPropertyMetadata(null, OnActiveToolChanged));
    }
}
