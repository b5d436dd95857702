/*
 * Holds the main window state: the document and tool collections, the root menus, the list of
 * recent windows, and the wait overlay with its message, progress and output log. The constructor
 * creates the collections before building the menus, because CreateRootMenus binds the Window menu
 * to RecentDocuments. Index 0 of RecentDocuments is the "All windows" entry, which opens a window
 * picker over these same Documents and Tools. AddRecentDocument appends and renumbers the entries
 * after it. The WaitOutput methods build up log text that is trimmed to its last 20000 characters
 * each time a line is started.
 */
using ActiproSoftware.Windows;
using ZENRITIX.Core.ViewModels.Dialogs;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Milabex.WPF.XAML;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ZENRITIX.Core.ViewModels
{
	public class ShellWindowViewModel : ViewModelBase
	{
		/// <summary>
		/// A count of characters. Only WaitOutputWriteln applies it, when a new line is started.
		/// </summary>
		private const int WAIT_MESSAGE_TRUNCATE_LENGTH = 20000;

		private bool waitIndeterminate;
		private bool waitProgressMessagesVisible;
		private bool waitCloseButtonVisible;
		private StatusBarViewModel statusBarViewModel;
		private string waitMessage;
		private double waitProgress;
		private string waitMessageOutputText;
		private string windowTitle;
		public BitmapImage windowIcon;
		private DocumentItemViewModel activeDocument;
		private ToolItemViewModel activeTool;
		/// <summary>
		/// The wait message starts hidden and the shell starts enabled.
		/// </summary>
		private Visibility waitMessageVisibility = Visibility.Hidden;
		private bool shellEnabled = true;

		public DeferrableObservableCollection<DocumentItemViewModel> Documents
		{
			get;
			private set;
		}

		public DeferrableObservableCollection<ToolItemViewModel> Tools
		{
			get;
			private set;
		}

		public DeferrableObservableCollection<MenuItemEx> MenuItems
		{
			get;
			private set;
		}

		public DeferrableObservableCollection<MenuItemEx> RecentDocuments
		{
			get;
			private set;
		}

		public bool WaitIndeterminate
		{
			get
			{
				return this.waitIndeterminate;
			}
			set
			{
				base.Set<bool>(() => this.WaitIndeterminate, ref this.waitIndeterminate, value);
			}
		}

		public Visibility WaitMessageVisibility
		{
			get
			{
				return this.waitMessageVisibility;
			}
			set
			{
				base.Set<Visibility>(() => this.WaitMessageVisibility, ref this.waitMessageVisibility, value);
			}
		}

		public bool WaitProgressMessagesVisible
		{
			get
			{
				return this.waitProgressMessagesVisible;
			}
			set
			{
				base.Set<bool>(() => this.WaitProgressMessagesVisible, ref this.waitProgressMessagesVisible, value);
			}
		}

		public bool WaitCloseButtonVisible
		{
			get
			{
				return this.waitCloseButtonVisible;
			}
			set
			{
				base.Set<bool>(() => this.WaitCloseButtonVisible, ref this.waitCloseButtonVisible, value);
			}
		}

		public StatusBarViewModel StatusBarViewModel
		{
			get
			{
				return this.statusBarViewModel;
			}
			set
			{
				base.Set<StatusBarViewModel>(() => this.StatusBarViewModel, ref this.statusBarViewModel, value);
			}
		}

		public bool ShellEnabled
		{
			get
			{
				return this.shellEnabled;
			}
			set
			{
				base.Set<bool>(() => this.ShellEnabled, ref this.shellEnabled, value);
			}
		}

		public string WaitMessage
		{
			get
			{
				return this.waitMessage;
			}
			set
			{
				base.Set<string>(() => this.WaitMessage, ref this.waitMessage, value);
			}
		}

		public double WaitProgress
		{
			get
			{
				return this.waitProgress;
			}
			set
			{
				base.Set<double>(() => this.WaitProgress, ref this.waitProgress, value);
			}
		}

		public string WaitMessageOutputText
		{
			get
			{
				return this.waitMessageOutputText;
			}
			set
			{
				base.Set<string>(() => this.WaitMessageOutputText, ref this.waitMessageOutputText, value);
			}
		}

		public string WindowTitle
		{
			get
			{
				return this.windowTitle;
			}
			set
			{
				base.Set<string>(() => this.WindowTitle, ref this.windowTitle, value);
			}
		}

		public BitmapImage WindowIcon
		{
			get
			{
				return this.windowIcon;
			}
			set
			{
				base.Set<BitmapImage>(() => this.WindowIcon, ref this.windowIcon, value);
			}
		}

		public DocumentItemViewModel ActiveDocument
		{
			get
			{
				return this.activeDocument;
			}
			set
			{
				base.Set<DocumentItemViewModel>(() => this.ActiveDocument, ref this.activeDocument, value);
			}
		}

		public ToolItemViewModel ActiveTool
		{
			get
			{
				return this.activeTool;
			}
			set
			{
				base.Set<ToolItemViewModel>(() => this.ActiveTool, ref this.activeTool, value);
			}
		}

		public ShellWindowViewModel()
		{
			this.Documents = new DeferrableObservableCollection<DocumentItemViewModel>();
			this.Tools = new DeferrableObservableCollection<ToolItemViewModel>();
			this.MenuItems = new DeferrableObservableCollection<MenuItemEx>();
			this.RecentDocuments = new DeferrableObservableCollection<MenuItemEx>();
			this.WindowTitle = TranslationManager.Instance.Translate("ZENRITIX_Reporting");
			this.CreateRootMenus();
		}

		private void CreateRootMenus()
		{
			// The root menus are identified by the ids "View", "Tools" and "Window". The "Window"
			// menu is then looked up by id, and Single requires exactly one match, before its
			// ItemsSource is bound to RecentDocuments.
			this.MenuItems.Add(new MenuItemEx("View", TranslationManager.Instance.Translate("VIEW_menu"), null, null));
			this.MenuItems.Add(new MenuItemEx("Tools", TranslationManager.Instance.Translate("TOOLS_menu"), null, null));
			this.MenuItems.Add(new MenuItemEx("Window", TranslationManager.Instance.Translate("WINDOW_menu"), null, null));
			((ItemsControl)this.MenuItems.Single((MenuItemEx m) => m.Id == "Window")).ItemsSource = this.RecentDocuments;
			// This entry holds index 0, which AddRecentDocument never removes or renumbers.
			this.RecentDocuments.Add(new MenuItemEx("AllWindows", TranslationManager.Instance.Translate("All_windows"), new Action<object>(this.ShowWindowPicker), null));
		}

		public ICommand CloseWaitDialogCommand
		{
			get;
			private set;
		}

		public void DoCloseWaitDialog(object param)
		{
			ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().HideWaitMessage();
		}

		public void AddRecentDocument(DockingItemViewModel dockingItemViewModel)
		{
			// A count above 9 means the "All windows" entry plus nine windows. Removing index 1
			// drops the oldest window, so after the add there are still at most nine. Each entry
			// gets a fresh GUID as its id, so adding the same window twice gives two entries.
			if (this.RecentDocuments.Count > 9)
			{
				this.RecentDocuments.RemoveAt(1);
			}
			this.RecentDocuments.Add(new MenuItemEx(Guid.NewGuid().ToString(), dockingItemViewModel.Title, new Action<object>(this.ShowWindow), dockingItemViewModel));
			// Every header is rebuilt from its entry's CommandParameter title. For example,
			// windows A, B and C show as "1. A", "2. B" and "3. C", and the numbers shift after
			// the oldest entry is removed.
			for (int i = 1; i < this.RecentDocuments.Count; i++)
			{
				MenuItemEx menuItemEx = this.RecentDocuments.ElementAt(i);
				menuItemEx.Header = string.Format("{0}. {1}", i, (menuItemEx.CommandParameter as DockingItemViewModel).Title);
			}
		}

		private void ShowWindow(object param)
		{
			// A parameter that is neither a document nor a tool is ignored.
			DocumentItemViewModel documentItemViewModel = param as DocumentItemViewModel;
			if (documentItemViewModel != null)
			{
				ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ActivateDocument(documentItemViewModel);
				return;
			}
			ToolItemViewModel toolItemViewModel = param as ToolItemViewModel;
			if (toolItemViewModel != null)
			{
				ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ActivateTool(toolItemViewModel, false);
				return;
			}
		}

		private void ShowWindowPicker(object param)
		{
			// A new picker is built each time. It receives the live collection references, so its
			// Windows list reflects the collections at the moment it is read.
			WindowPickerViewModel windowPickerViewModel = new WindowPickerViewModel();
			windowPickerViewModel.Documents = this.Documents;
			windowPickerViewModel.Tools = this.Tools;
			ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ShowDialog("Windows", "Views/Images/application_cascade.png", windowPickerViewModel);
		}

		public void ClearWaitOutput()
		{
			this.WaitMessageOutputText = "";
		}

		public void WaitOutputWrite(string message)
		{
			// Appends without a line break, continuing the current line.
			this.WaitMessageOutputText += message;
		}

		public void WaitOutputWriteln(string message, bool overwrite = false)
		{
			// Whitespace-only or null text gets no line break first, so the message is simply
			// appended to it.
			if (!string.IsNullOrWhiteSpace(this.WaitMessageOutputText))
			{
				string waitMessageOutputText = this.WaitMessageOutputText;
				if (waitMessageOutputText.Length > WAIT_MESSAGE_TRUNCATE_LENGTH)
				{
					// Only the last 20000 characters are kept, so the text may begin partway
					// through a line.
					waitMessageOutputText = waitMessageOutputText.Substring(waitMessageOutputText.Length - WAIT_MESSAGE_TRUNCATE_LENGTH);
				}
				// In overwrite mode, everything from the last CRLF onward is dropped, so the
				// message replaces the last line. For example, "a\r\nb" overwritten with "c"
				// becomes "a\r\nc". Text with no CRLF is kept whole, and the message goes on a new
				// line below it.
				if (overwrite && waitMessageOutputText.Contains("\r\n"))
				{
					waitMessageOutputText = waitMessageOutputText.Substring(0, waitMessageOutputText.LastIndexOf("\r\n"));
				}
				this.WaitMessageOutputText = waitMessageOutputText + "\r\n";
			}
			this.WaitMessageOutputText += message;
		}
	}
}
