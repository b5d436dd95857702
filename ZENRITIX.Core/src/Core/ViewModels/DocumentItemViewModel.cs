/*
 * Abstract base for document windows. It adds a focus flag, a status bar, a navigation path with a
 * derived Path string, and the user action currently running. Renaming replaces the last path
 * segment and recomputes the title. Save, SetReadOnly, CreateStatusBar and CalculateTitle are
 * virtual hooks, and Save and SetReadOnly do nothing here.
 */
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using System.Text;

namespace ZENRITIX.Core.ViewModels
{
	public abstract class DocumentItemViewModel : DockingItemViewModel
	{
		private bool documentFocused;
		private string[] navigationPath;
		private IUserAction activeUserAction;

		public bool DocumentFocused
		{
			get
			{
				return this.documentFocused;
			}
			set
			{
				base.Set<bool>(() => this.DocumentFocused, ref this.documentFocused, value);
			}
		}
		public bool SaveOnClose
		{
			get;
			set;
		} = true;
		public StatusBarViewModel StatusBar
		{
			get;
			protected set;
		}
		public string[] NavigationPath
		{
			get
			{
				return this.navigationPath;
			}
			set
			{
				// Path is computed from NavigationPath, so a change here must also be reported for
				// Path.
				if (this.Set<string[]>(() => this.NavigationPath, ref this.navigationPath, value))
				{
					this.NotifyPropertyChanged<string>(() => this.Path);
				}
			}
		}
		public string Path
		{
			get
			{
				if (this.NavigationPath != null)
				{
					// Each segment is prefixed with a backslash and the first character is removed
					// afterwards. For example {"Reports", "Sales"} gives "\Reports\Sales" and then
					// "Reports\Sales". With an empty array the builder is empty and Remove(0, 1)
					// throws ArgumentOutOfRangeException.
					StringBuilder stringBuilder = new StringBuilder();
					string[] navigationPath = this.NavigationPath;
					for (int i = 0; i < navigationPath.Length; i++)
					{
						string value = navigationPath[i];
						stringBuilder.AppendFormat("\\{0}", value);
					}
					stringBuilder.Remove(0, 1);
					return stringBuilder.ToString();
				}
				return "";
			}
		}
		public IUserAction ActiveUserAction
		{
			get
			{
				return this.activeUserAction;
			}
			protected set
			{
				base.Set<IUserAction>(() => this.ActiveUserAction, ref this.activeUserAction, value);
			}
		}
		public DocumentItemViewModel()
		{
		}
		protected virtual void CreateStatusBar()
		{
			// StatusBar stays null until this runs. The initial text is the translation of the
			// "Ready" key.
			this.StatusBar = new StatusBarViewModel();
			this.StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
		}
		public virtual void Save()
		{
		}
		public virtual void SetReadOnly(bool readOnly)
		{
		}
		public void StartUserAction(IUserAction userAction)
		{
			// The action is stored before Start is called. A null argument is stored and then
			// throws NullReferenceException on Start.
			this.ActiveUserAction = userAction;
			this.ActiveUserAction.Start();
		}
		protected virtual void CalculateTitle(string name)
		{
			this.Title = name;
		}
		public void Rename(string name)
		{
			// NavigationPath must be non-null with at least one segment. A new array is built
			// instead of editing the old one, so the setter receives a different reference. For
			// example, {"Reports", "Q1"} renamed to "Q2" becomes {"Reports", "Q2"}, with Path
			// "Reports\Q2".
			string[] array = new string[this.NavigationPath.Length];
			for (int i = 0; i < this.NavigationPath.Length; i++)
			{
				array[i] = this.NavigationPath[i];
			}
			array[array.Length - 1] = name;
			this.NavigationPath = array;
			this.CalculateTitle(name);
		}
	}
}
