/*
 * Backs a dialog that lists open documents and tools and lets the user activate or close the
 * selected ones. The caller assigns Documents and Tools. Windows is rebuilt from them on each
 * read, and a change to either one also raises a change for Windows. Each command receives the
 * selected items as a non-generic IList, which GetList copies. The command then passes each item
 * to the window manager service according to its runtime type and closes the dialog.
 */
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ZENRITIX.Core.ViewModels.Dialogs
{
	public class WindowPickerViewModel : DialogViewModel
	{
		private IEnumerable<DocumentItemViewModel> documents;
		private IEnumerable<ToolItemViewModel> tools;

		public IEnumerable<DocumentItemViewModel> Documents
		{
			get
			{
				return this.documents;
			}
			set
			{
				// Set's result gates the extra notification, so Windows is only re-announced when
				// Documents actually changed.
				if (base.Set<IEnumerable<DocumentItemViewModel>>(() => this.Documents, ref this.documents, value))
				{
					this.NotifyPropertyChanged<IEnumerable<DockingItemViewModel>>(() => this.Windows);
				}
			}
		}

		public IEnumerable<ToolItemViewModel> Tools
		{
			get
			{
				return this.tools;
			}
			set
			{
				if (base.Set<IEnumerable<ToolItemViewModel>>(() => this.Tools, ref this.tools, value))
				{
					this.NotifyPropertyChanged<IEnumerable<DockingItemViewModel>>(() => this.Windows);
				}
			}
		}

		public IEnumerable<DockingItemViewModel> Windows
		{
			get
			{
				// Documents come first, in their own order, then only the tools whose
				// IncludeInWindowList is true. Both sources must be set before this is read,
				// because AddRange and the query throw on null.
				List<DockingItemViewModel> list = new List<DockingItemViewModel>();
				list.AddRange(this.Documents);
				list.AddRange(from t in this.Tools
				where t.IncludeInWindowList
				select t);
				return list;
			}
		}

		public WindowPickerViewModel()
		{
			// The commands are created here so they already exist when a view binds to them.
			this.CreateCommands();
		}

		public ICommand ActivateWindowCommand
		{
			get;
			private set;
		}

		public ICommand CloseWindowsCommand
		{
			get;
			private set;
		}

		public ICommand OkCommand
		{
			get;
			private set;
		}

		private void CreateCommands()
		{
			this.ActivateWindowCommand = new DelegateCommand(new Action<object>(this.DoActivateWindow));
			this.CloseWindowsCommand = new DelegateCommand(new Action<object>(this.DoCloseWindows));
			this.OkCommand = new DelegateCommand(new Action<object>(this.DoOk));
		}

		/// <summary>
		/// An item is either a document or a tool, so at most one of the two branches runs for it.
		/// The dialog closes afterwards even when the selection is empty.
		/// </summary>
		private void DoActivateWindow(object param)
		{
			foreach (DockingItemViewModel current in this.GetList(param))
			{
				DocumentItemViewModel documentItemViewModel = current as DocumentItemViewModel;
				if (documentItemViewModel != null)
				{
					ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ActivateDocument(documentItemViewModel);
				}
				ToolItemViewModel toolItemViewModel = current as ToolItemViewModel;
				if (toolItemViewModel != null)
				{
					ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ActivateTool(toolItemViewModel, false);
				}
			}
			base.CloseDialog();
		}

		private IList<DockingItemViewModel> GetList(object param)
		{
			// The parameter must be an IList whose items are all DockingItemViewModel. The
			// explicit cast throws on other types, and Cast throws on an item of the wrong type.
			System.Collections.IList list = (System.Collections.IList)param;
			// The items go into a separate list, so a change to the bound selection while windows
			// are activated or closed does not disturb the loop that uses the result.
			List<DockingItemViewModel> list2 = new List<DockingItemViewModel>();
			foreach (DockingItemViewModel current in list.Cast<DockingItemViewModel>())
			{
				list2.Add(current);
			}
			return list2;
		}

		/// <summary>
		/// Follows the same type dispatch as DoActivateWindow but closes each item instead, then
		/// closes the dialog.
		/// </summary>
		private void DoCloseWindows(object param)
		{
			foreach (DockingItemViewModel current in this.GetList(param))
			{
				DocumentItemViewModel documentItemViewModel = current as DocumentItemViewModel;
				if (documentItemViewModel != null)
				{
					ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().CloseDocument(documentItemViewModel);
				}
				ToolItemViewModel toolItemViewModel = current as ToolItemViewModel;
				if (toolItemViewModel != null)
				{
					ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().CloseTool(toolItemViewModel);
				}
			}
			base.CloseDialog();
		}

		/// <summary>
		/// Closes the dialog without acting on any selection.
		/// </summary>
		private void DoOk(object param)
		{
			base.CloseDialog();
		}
	}
}
