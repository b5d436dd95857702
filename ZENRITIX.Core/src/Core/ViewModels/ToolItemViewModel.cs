/*
 * Abstract base for tool windows. It holds docking defaults (dock location, dock group, whether
 * the tool starts auto-hidden) and whether the window picker lists it. Each of these is stored
 * through the base Set helper.
 */
using Milabex.WPF.Core;
using System.Windows;

namespace ZENRITIX.Core.ViewModels
{
	public abstract class ToolItemViewModel : DockingItemViewModel
	{
		private DockLocation defaultDock;
		private string dockGroup;
		private bool isInitiallyAutoHidden;
		/// <summary>
		/// Starts false, so a tool is left out of the window picker's Windows list until this is
		/// set.
		/// </summary>
		private bool includeInWindowList;

		/// <summary>
		/// Subclasses may override this. The base returns 300 by 300 for every tool.
		/// </summary>
		public virtual Size GetDefaultFloatSize()
		{
			return new Size(300.0, 300.0);
		}

		public bool IncludeInWindowList
		{
			get
			{
				return this.includeInWindowList;
			}
			set
			{
				base.Set<bool>(() => this.IncludeInWindowList, ref this.includeInWindowList, value);
			}
		}

		public DockLocation DefaultDock
		{
			get
			{
				return this.defaultDock;
			}
			set
			{
				base.Set<DockLocation>(() => this.DefaultDock, ref this.defaultDock, value);
			}
		}

		public string DockGroup
		{
			get
			{
				return this.dockGroup;
			}
			set
			{
				base.Set<string>(() => this.DockGroup, ref this.dockGroup, value);
			}
		}

		public bool IsInitiallyAutoHidden
		{
			get
			{
				return this.isInitiallyAutoHidden;
			}
			set
			{
				base.Set<bool>(() => this.IsInitiallyAutoHidden, ref this.isInitiallyAutoHidden, value);
			}
		}

		protected ToolItemViewModel()
		{
		}
	}
}
