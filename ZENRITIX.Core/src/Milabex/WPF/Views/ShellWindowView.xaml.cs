/*
 * Code-behind for the single shell window. Its constructor refuses a second instance, publishes
 * itself in Instance, applies themes and hooks the docking site so that registered item windows
 * get opened. The lookups return the first tool or document window whose DataContext is the given
 * view model, or null. The toolbar helpers add to or empty the tray.
 */
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Animation;
using ActiproSoftware.Windows.Themes;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.WPF;
using Milabex.WPF.Services;
using Milabex.WPF.Theme;
using System;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Milabex.WPF.Views
{
    public partial class ShellWindowView
    {
        public static ShellWindowView Instance { get; private set; }

        public ShellWindowView()
        {
            // Nothing shown clears Instance, so any construction after the first throws, even once
            // the first window has closed.
            if (Instance != null)
                throw new Exception("Only one ShellWindow instance is allowed");
            InitializeComponent();
            // Set only after InitializeComponent succeeds, so a failure there leaves Instance
            // null.
            Instance = this;

            EnableThemes();

            dockSite.WindowRegistered += OnDockSiteWindowRegistered;
        }

        public ToolWindow GetToolWindow(ToolItemViewModel toolItemViewModel)
        {
            foreach (var win in dockSite.ToolWindows)
            {
                // Compares DataContext by reference, so an equal but different view model does not
                // match.
                if (win.DataContext == toolItemViewModel)
                    return win;
            }
            return null;
        }

        public DocumentWindow GetDocumentWindow(DocumentItemViewModel documentItemViewModel)
        {
            foreach (var win in dockSite.DocumentWindows)
            {
                if (win.DataContext == documentItemViewModel)
                    return win;
            }
            return null;
        }

        private void EnableThemes()
        {
            ThemesMetroThemeCatalog.Register();
            ThemeManager.RegisterThemeCatalog("Milabex", new CustomThemeCatalog());
            ThemeManager.CurrentTheme = ThemeName.ShinyBlue.ToString();
            ThemeManager.AreNativeThemesEnabled = true;
        }

        private void OnDockSiteWindowRegistered(object sender, DockingWindowEventArgs e)
        {
            if (!(sender is DockSite))
                return;

            DockingWindow dockingWindow = e.Window;
            if (dockingWindow == null)
                return;
            // Only windows generated as containers for items are opened here; directly declared
            // windows are left as they are.
            if (!dockingWindow.IsContainerForItem)
                return;

            // Open the window if necessary
            if (!dockingWindow.IsOpen)
                dockingWindow.Open();
        }

        public void AddToolbar(ToolBar toolbar)
        {
            ((IAddChild)toolbarTray).AddChild(toolbar);
        }

        public void ClearToolbars()
        {
            toolbarTray.ToolBars.Clear();
        }
    }
}
