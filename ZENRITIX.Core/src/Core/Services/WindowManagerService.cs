#region Includes

using Milabex.WPF.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Milabex.WPF.Views;
using ZENRITIX.Core.Events;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using System.Windows.Media.Imaging;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.XAML;
using Milabex.WPF.Dialogs;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using System.IO;
using ActiproSoftware.Windows.Serialization;
using System.ComponentModel;
using ZENRITIX.Core.ViewModels.Dialogs;

#endregion

namespace ZENRITIX.Core.Services
{
    /// <summary>
    /// The window manager is a service that manages the main window interface.
    /// </summary>
    public class WindowManagerService : IWindowManagerService
    {
        private ShellWindowViewModel shellWindowViewModel;
        private ShellWindowView shellWindowView;
        private DialogHost dialogHost;
        private object waitOutputLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowManagerService"/> class.
        /// </summary>
        public WindowManagerService()
        {
            this.shellWindowViewModel = new ShellWindowViewModel();
            this.SubscribeEvents();
        }

        /// <summary>
        /// Subscribes to required events.
        /// </summary>
        private void SubscribeEvents()
        {
            var globalEventManager = Milabex.WPF.Services.ServiceManager.GetService<IEventAggregator>();
            globalEventManager.GetEvent<DocumentItemClosedEvent>().Subscribe((args) => 
            {
                this.OnDocumentItemClosed(args);
            });

            globalEventManager.GetEvent<ToolItemClosedEvent>().Subscribe((args) =>
            {
                this.OnToolItemClosed(args);
            });
        }

        /// <summary>
        /// Called when [tool item closed].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnToolItemClosed(ToolItemEventArgs obj)
        {
            this.CloseTool(obj.ViewModel);
        }

        /// <summary>
        /// Called when [document item closed].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnDocumentItemClosed(DocumentItemEventArgs obj)
        {
            this.CloseDocument(obj.ViewModel);
        }

        /// <summary>
        /// Set the toolbars in the shell view to show those in the toolbar container.
        /// </summary>
        /// <param name="toolbarContainer">The tool bar container.</param>
        public void SetToolbars(FrameworkElement toolbarContainer)
        {
            var dc = toolbarContainer.DataContext;

            this.shellWindowView.ClearToolbars();
            var children = FindLogicalChildren<ToolBar>(toolbarContainer);
            List<ToolBar> controlsToBeMoved = new List<ToolBar>();
            foreach (var child in children)
            {
                controlsToBeMoved.Add(child);
            }

            foreach (var control in controlsToBeMoved)
            {
                var container = control.Parent as Panel;
                container.Children.Remove(control);
                this.shellWindowView.AddToolbar(control);
                control.DataContext = dc;
            }
        }

        /// <summary>
        /// Finds the logical children.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj">The dep obj.</param>
        /// <returns></returns>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj))
                {
                    if (rawChild is DependencyObject)
                    {
                        DependencyObject child = (DependencyObject)rawChild;

                        if (child is T)
                        {
                            yield return (T)child;
                        }

                        foreach (T childOfChild in WindowManagerService.FindLogicalChildren<T>(child))
                        {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears all toolbars.
        /// </summary>
        public void ClearToolbars()
        {
            this.shellWindowView.ClearToolbars();
        }

        /// <summary>
        /// Sets the status bar.
        /// </summary>
        /// <param name="statusBarViewModel">The status bar view model.</param>
        public void SetStatusBar(StatusBarViewModel statusBarViewModel)
        {
            this.shellWindowViewModel.StatusBarViewModel = statusBarViewModel;
        }

        /// <summary>
        /// Gets the main menu items.
        /// </summary>
        /// <value>
        /// The main menu.
        /// </value>
        public IList<MenuItemEx> MainMenu
        {
            get
            {
                return this.shellWindowViewModel.MenuItems;
            }
        }

        /// <summary>
        /// Shows a warning message.
        /// </summary>
        /// <param name="warningMessage">The warning message.</param>
        public void ShowWarning(string warningMessage)
        {
            MessageBox.Show(warningMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Returns a string that traverses the inner exceptions and displays their stack trace.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="verbose">if set to <c>false</c> returns an empty string.</param>
        /// <returns></returns>
        private string GetStackTrace(Exception ex, bool verbose)
        {
            if (verbose == false)
            {
                return "";
            }

            var sb = new StringBuilder();

            var exception = ex;
            while (exception != null)
            {
                sb.AppendLine(exception.StackTrace);
                exception = exception.InnerException;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shows an exception window.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="verbose">if set to <c>true</c> show verbose.</param>
        public void ShowException(Exception ex , bool verbose = true)
        {
            MessageBox.Show(String.Format("Something went wrong.\r\n\"{0}\"\r\n{1}", ex.Message, this.GetStackTrace(ex, verbose)), "Error", MessageBoxButton.OK,MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows an exception window.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="verbose">if set to <c>true</c> show verbose.</param>
        public void ShowException(string title, Exception ex, bool verbose = true)
        {
            MessageBox.Show(String.Format("{0}\r\nSomething went wrong.\r\n\"{1}\"\r\n{2}", title, ex.Message, this.GetStackTrace(ex, verbose)), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows the information window.
        /// </summary>
        /// <param name="informationMessage">The information message.</param>
        public void ShowInfo(string informationMessage)
        {
            MessageBox.Show(informationMessage, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows the info.
        /// </summary>
        /// <param name="informationTitle">The information title.</param>
        /// <param name="informationMessage">The information message.</param>
        /// <param name="enableDoNotShow">if set to <c>true</c> enable do not show.</param>
        /// <returns></returns>
        public ShowInfoResult ShowInfo(string informationTitle, string informationMessage, bool enableDoNotShow = false)
        {
            var dialog = new InformationDialogViewModel
            {
                InformationTitle = informationTitle,
                InformationMessage = informationMessage,
                IsDoNotShowEnabled = enableDoNotShow
            };

            this.ShowDialog("","", dialog);
            return dialog.IsDoNotShowEnabled && dialog.DoNotShowAgain ? ShowInfoResult.DoNotShowAgain : ShowInfoResult.Ok;
        }

        /// <summary>
        /// Shows the confirm dialog.
        /// </summary>
        /// <param name="confirmMessage">The confirm message.</param>
        /// <returns></returns>
        public bool Confirm(string confirmMessage)
        {
            if (MessageBox.Show(confirmMessage, "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a modal dialog window.
        /// </summary>
        /// <param name="dialogTitle">The dialog title.</param>
        /// <param name="iconUriPath">The icon URI path.</param>
        /// <param name="dialogViewModel">The dialog view model.</param>
        /// <returns></returns>
        public bool? ShowDialog(string dialogTitle, string iconUriPath, DialogViewModel dialogViewModel)
        {
            var assemblyName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            var assemblyNameNoVersion = assemblyName.Substring(0, assemblyName.IndexOf(','));
            var iconAssemblyPath = String.Format("pack://application:,,,/{0};component/{1}", assemblyNameNoVersion, iconUriPath);

            if (this.dialogHost == null)
            {
                this.dialogHost = new DialogHost();
                try
                {
                    var dialogView = ViewLocator.GetViewForViewModel(dialogViewModel);
                    BitmapImage icon = null;
                    if (string.IsNullOrWhiteSpace(iconUriPath) == false)
                    {
                        icon = new BitmapImage();
                        icon.BeginInit();
                        icon.UriSource = new Uri(iconAssemblyPath);
                        icon.EndInit();
                    }

                    this.dialogHost.DataContext = new DialogHostViewModel
                    {
                        Title = dialogTitle,
                        DialogView = dialogView,
                        DialogIcon = icon
                    };

                    this.dialogHost.Width = dialogView.Width + 5;
                    this.dialogHost.Height = dialogView.Height + 35;

                    return this.dialogHost.ShowDialog(this.shellWindowView, dialogViewModel);
                }
                finally
                {
                    this.dialogHost = null;
                }
            }
            else
            {
                throw new Exception("Dialog already active");
            }
        }

        /// <summary>
        /// Show a wizard operation.
        /// </summary>
        /// <param name="dialogTitle">The dialog title.</param>
        /// <param name="iconUriPath">The icon URI path.</param>
        /// <param name="wizardViewModel">The wizard view model.</param>
        /// <returns></returns>
        public bool? ShowWizard(string dialogTitle, string iconUriPath, DialogViewModel wizardViewModel)
        {
            var assemblyName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            var assemblyNameNoVersion = assemblyName.Substring(0, assemblyName.IndexOf(','));
            var iconAssemblyPath = String.Format("pack://application:,,,/{0};component/{1}", assemblyNameNoVersion, iconUriPath);

            BitmapImage icon = new BitmapImage();
            icon.BeginInit();
            icon.UriSource = new Uri(iconAssemblyPath);
            icon.EndInit();
            wizardViewModel.DialogIcon = icon;
            var window = (Window)ViewLocator.GetViewForViewModel(wizardViewModel);
            window.CenterOnWindow(this.shellWindowView);
            return window.ShowDialog();            
        }

        /// <summary>
        /// Launches the shell.
        /// </summary>
        public void LaunchShell()
        {
            this.shellWindowView = new ShellWindowView();
            this.shellWindowView.DataContext = this.shellWindowViewModel;
            this.shellWindowView.Show();
            this.shellWindowView.Closing += ShellWindowView_Closing;
            this.shellWindowView.Closed += ShellWindowView_Closed;
        }

        private void ShellWindowView_Closing(object sender, CancelEventArgs e)
        {
            var windowClosingEvent = Milabex.WPF.Services.ServiceManager.GetService<IEventAggregator>().GetEvent<ShellWindowClosingEvent>();
            windowClosingEvent.Publish(new ShellWindowEventArgs());
        }

        private void ShellWindowView_Closed(object sender, EventArgs e)
        {
            var windowClosedEvent = Milabex.WPF.Services.ServiceManager.GetService<IEventAggregator>().GetEvent<ShellWindowClosedEvent>();
            windowClosedEvent.Publish(new ShellWindowEventArgs());
        }

        /// <summary>
        /// Gets the active documents.
        /// </summary>
        /// <value>
        /// The active documents.
        /// </value>
        public List<DocumentItemViewModel> ActiveDocuments
        {
            get
            {
                return this.shellWindowViewModel.Documents.ToList();
            }
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        public void CloseDialog(bool? dialogResult = null)
        {
            if (this.dialogHost != null)
            {
                this.dialogHost.DialogResult = dialogResult;
                this.dialogHost.Close();
                this.dialogHost = null;
            }
            else
            {
                throw new Exception("No active dialog");
            }
        }

        /// <summary>
        /// Gets or sets the window title.
        /// </summary>
        /// <value>
        /// The window title.
        /// </value>
        public string WindowTitle
        {
            get
            {
                return this.shellWindowViewModel.WindowTitle;
            }
            set
            {
                this.shellWindowViewModel.WindowTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the window icon.
        /// </summary>
        /// <value>
        /// The window icon.
        /// </value>
        public BitmapImage WindowIcon
        {
            get
            {
                return this.shellWindowViewModel.WindowIcon;
            }
            set
            {
                this.shellWindowViewModel.WindowIcon = value;
            }
        }

        /// <summary>
        /// Adds the document.
        /// </summary>
        /// <param name="documentItemViewModel">The document item view model.</param>
        public void AddDocument(DocumentItemViewModel documentItemViewModel)
        {
            try
            {
                this.shellWindowViewModel.Documents.Add(documentItemViewModel);

                this.shellWindowViewModel.AddRecentDocument(documentItemViewModel);

                this.ActivateDocument(documentItemViewModel);
                
            }
            catch (Exception ex)
            {
                Milabex.WPF.Services.ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
            }
        }

        /// <summary>
        /// Closes the document.
        /// </summary>
        /// <param name="documentItemViewModel">The document item view model.</param>
        public void CloseDocument(DocumentItemViewModel documentItemViewModel)
        {
            if (this.shellWindowViewModel.Documents.Contains(documentItemViewModel))
            {
                this.shellWindowViewModel.Documents.Remove(documentItemViewModel);
            }

            if (this.shellWindowViewModel.ActiveDocument == documentItemViewModel)
            {
                this.shellWindowViewModel.ActiveDocument = null;
            }

            this.RemoveRecentDocument(documentItemViewModel);
        }

        /// <summary>
        /// Removes the recent document view.
        /// </summary>
        /// <param name="dockingItemViewModel">The docking item view model.</param>
        private void RemoveRecentDocument(DockingItemViewModel dockingItemViewModel)
        {
            MenuItemEx menuItemToRemove = null;
            foreach (var menuItem in this.shellWindowViewModel.RecentDocuments)
            {
                if (menuItem.CommandParameter == dockingItemViewModel)
                {
                    menuItemToRemove = menuItem;
                }
            }
            this.shellWindowViewModel.RecentDocuments.Remove(menuItemToRemove);
        }

        /// <summary>
        /// Closes the tool.
        /// </summary>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        public void CloseTool(ToolItemViewModel toolItemViewModel)
        {
            if (this.shellWindowViewModel.Tools.Contains(toolItemViewModel))
            {
                this.shellWindowViewModel.Tools.Remove(toolItemViewModel);
            }

            if (this.shellWindowViewModel.ActiveTool == toolItemViewModel)
            {
                this.shellWindowViewModel.ActiveTool = null;
            }

            this.RemoveRecentDocument(toolItemViewModel);
        }

        /// <summary>
        /// Activates the document.
        /// </summary>
        /// <param name="documentItemViewModel">The document item view model.</param>
        public void ActivateDocument(DocumentItemViewModel documentItemViewModel)
        {
            this.shellWindowViewModel.ActiveDocument = documentItemViewModel;

            Milabex.WPF.Services.ServiceManager.GetService<IEventAggregator>().GetEvent<DocumentItemActivatedEvent>().Publish(new DocumentItemEventArgs(documentItemViewModel));

        }

        /// <summary>
        /// Finds the tool.
        /// </summary>
        /// <typeparam name="T">Type of tool</typeparam>
        /// <returns>Tool</returns>
        public ToolItemViewModel FindTool<T>()
        {
            return this.shellWindowViewModel.Tools.Where((ToolItemViewModel tool) => tool is T).FirstOrDefault();
        }
        /// <summary>
        /// Activates the tool.
        /// </summary>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        public void ActivateTool(ToolItemViewModel toolItemViewModel, bool floating = false)
        {
            if (this.shellWindowViewModel.Tools.Contains(toolItemViewModel) == false)
            {
                if (floating)
                {
                    this.AddFloatingTool(toolItemViewModel);
                }
                else
                {
                    this.AddTool(toolItemViewModel, false);
                }
            }

            this.shellWindowViewModel.ActiveTool = toolItemViewModel;

            Milabex.WPF.Services.ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemActivatedEvent>().Publish(new ToolItemEventArgs(toolItemViewModel));
        }

        /// <summary>
        /// Docks the tool item against the container of the document.
        /// </summary>
        /// <param name="documentItemViewModel">The document item view model.</param>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        public void DockTool(DocumentItemViewModel documentItemViewModel,ToolItemViewModel toolItemViewModel)
        {
            var toolWindow = shellWindowView.GetToolWindow(toolItemViewModel);
            var docWindow = shellWindowView.GetDocumentWindow(documentItemViewModel);

            DockSite.SetControlSize(toolWindow, new Size(docWindow.ParentContainer.ActualWidth, toolWindow.ActualHeight));

            toolWindow.Dock(docWindow.ParentContainer, Direction.Bottom);
            
        }

        /// <summary>
        /// Determines whether the specified tool is active.
        /// </summary>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        /// <returns>
        ///   <c>true</c> if the specified tool is active; otherwise, <c>false</c>.
        /// </returns>
        public bool IsToolActive(ToolItemViewModel toolItemViewModel)
        {
            return (this.shellWindowViewModel.Tools.Contains(toolItemViewModel));
        }

        /// <summary>
        /// Adds the tool.
        /// </summary>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        public void AddTool(ToolItemViewModel toolItemViewModel, bool registerInViewMenu)
        {
            this.shellWindowViewModel.Tools.Add(toolItemViewModel);
            if (registerInViewMenu)
            {
                this.RegisterTool(toolItemViewModel, false);
            }

            if (toolItemViewModel.IncludeInWindowList)
            {
                this.shellWindowViewModel.AddRecentDocument(toolItemViewModel);
            }
        }

        /// <summary>
        /// Registers tool with the view menu.
        /// </summary>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        /// <param name="openAsFloating">if set to <c>true</c> open as floating.</param>
        public void RegisterTool(ToolItemViewModel toolItemViewModel, bool openAsFloating)
        {
            this.MainMenu.First(menu => menu.Id == "View").Add(new ToolWindowMenuItem("View|" + toolItemViewModel.Title, toolItemViewModel.Title, toolItemViewModel, openAsFloating));
        }

        /// <summary>
        /// Sets the home document.
        /// </summary>
        /// <param name="documentItemViewModel">The document item view model.</param>
        public void SetHomeDocument(DocumentItemViewModel documentItemViewModel)
        {
           
        }

        /// <summary>
        /// Adds the floating tool.
        /// </summary>
        /// <param name="toolItemViewModel">The tool item view model.</param>
        public void AddFloatingTool(ToolItemViewModel toolItemViewModel)
        {
            toolItemViewModel.DefaultDock = DockLocation.Floating;
            toolItemViewModel.DockGroup = "";
            toolItemViewModel.IncludeInWindowList = true;
            this.shellWindowViewModel.Tools.Add(toolItemViewModel);
        }

        /// <summary>
        /// Shows the wait message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="closeVisible">if set to <c>true</c> [close visible].</param>
        /// <param name="progressMessagesVisible">if set to <c>true</c> [progress messages visible].</param>
        /// <param name="isIndeterminate">if set to <c>true</c> [is indeterminate].</param>
        public void ShowWaitMessage(string message, bool closeVisible, bool progressMessagesVisible, bool isIndeterminate)
        {
            this.shellWindowViewModel.ClearWaitOutput();
            this.shellWindowViewModel.ShellEnabled = false;
            this.shellWindowViewModel.WaitMessage = message;
            this.shellWindowViewModel.WaitProgress = 0;
            this.shellWindowViewModel.WaitIndeterminate = isIndeterminate;
            this.shellWindowViewModel.WaitProgressMessagesVisible = progressMessagesVisible;
            this.shellWindowViewModel.WaitCloseButtonVisible = closeVisible;
            this.shellWindowViewModel.WaitMessageVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the wait message.
        /// </summary>
        public void HideWaitMessage()
        {
            this.shellWindowViewModel.ShellEnabled = true;
            this.shellWindowViewModel.WaitMessageVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sets the wait progress.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetWaitProgress(double value)
        {
            this.shellWindowViewModel.WaitProgress = value;
        }

        /// <summary>
        /// Sets the wait complete.
        /// </summary>
        public void SetWaitComplete()
        {
            this.shellWindowViewModel.WaitIndeterminate = false;
            this.shellWindowViewModel.WaitProgress = 100;
        }

        /// <summary>
        /// Sets the wait message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SetWaitMessage(string message)
        {
            this.shellWindowViewModel.WaitMessage = message;
        }

        /// <summary>
        /// Waits the message enable close.
        /// </summary>
        /// <param name="enableClose">if set to <c>true</c> enable close.</param>
        public void WaitMessageEnableClose(bool enableClose)
        {
            this.shellWindowViewModel.WaitCloseButtonVisible = enableClose;
            if (enableClose)
            {
                this.shellWindowViewModel.WaitIndeterminate = false;
                this.shellWindowViewModel.WaitProgress = 100;
            }
        }

        /// <summary>
        /// Clears the wait output.
        /// </summary>
        public void ClearWaitOutput()
        {
            this.shellWindowViewModel.ClearWaitOutput();
        }

        /// <summary>
        /// Waits the output write.
        /// </summary>
        /// <param name="message">The message.</param>
        public void WaitOutputWrite(string message)
        {
            this.shellWindowViewModel.WaitOutputWrite(message);
        }

        /// <summary>
        /// Waits the output writeln.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="overwrite">if set to <c>true</c> overwrite.</param>
        public void WaitOutputWriteln(string message, bool overwrite = false)
        {
            this.shellWindowViewModel.WaitOutputWriteln(message, overwrite);
        }

        /// <summary>
        /// Saves the layout.
        /// </summary>
        public void SaveLayout()
        {
            var layoutSerializer = new DockSiteLayoutSerializer(new XmlDockSiteLayout());
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.settings");
            layoutSerializer.CreateRootNodeFor(this.shellWindowView.dockSite);
            layoutSerializer.SerializationBehavior = DockSiteSerializationBehavior.ToolWindowsOnly;
            layoutSerializer.SaveToFile(path);
        }
    }
}
