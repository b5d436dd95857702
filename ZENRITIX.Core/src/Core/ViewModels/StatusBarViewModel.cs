/*
 * Holds a status text and a collection of arbitrary WPF elements shown as status items.
 * GetStatusLabel is a helper for subclasses.
 */
using Milabex.WPF.Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENRITIX.Core.ViewModels
{
	public class StatusBarViewModel : ViewModelBase
	{
		private string statusText;

		public string StatusText
		{
			get
			{
				return this.statusText;
			}
			set
			{
				base.Set<string>(() => this.StatusText, ref this.statusText, value);
			}
		}

		public ObservableCollection<FrameworkElement> StatusItems
		{
			get;
			private set;
		}

		public StatusBarViewModel()
		{
			this.StatusItems = new ObservableCollection<FrameworkElement>();
		}

		/// <summary>
		/// Builds a white, fixed-width label with zero margin and padding. It does not add the
		/// label to StatusItems; the caller adds it.
		/// </summary>
		protected Label GetStatusLabel(double width)
		{
			return new Label
			{
				Foreground = Brushes.White,
				Margin = new Thickness(0.0),
				Padding = new Thickness(0.0),
				Width = width
			};
		}
	}
}
