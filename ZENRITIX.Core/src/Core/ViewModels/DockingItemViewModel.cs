/*
 * Abstract base for every window placed in the docking layout, shared by documents and tools. It
 * stores the title, description and image through the base Set helper. The title is what the
 * window picker and the recent-window menu entries display.
 */
using Milabex.WPF.Core;
using System.Windows.Media;

namespace ZENRITIX.Core.ViewModels
{
	public abstract class DockingItemViewModel : ViewModelBase
	{
		private string description;
		private ImageSource imageSource;
		private string title;

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				base.Set<string>(() => this.Description, ref this.description, value);
			}
		}
		public ImageSource ImageSource
		{
			get
			{
				return this.imageSource;
			}
			set
			{
				base.Set<ImageSource>(() => this.ImageSource, ref this.imageSource, value);
			}
		}
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				base.Set<string>(() => this.Title, ref this.title, value);
			}
		}
		protected DockingItemViewModel()
		{
		}
	}
}
