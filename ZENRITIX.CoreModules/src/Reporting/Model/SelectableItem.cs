/*
 * A base class for items with a check state and an expand state. It raises PropertyChanged when
 * either of these actually changes, and RaisePropertyChanged is public, so other code can raise
 * the event for any property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZENRITIX.CoreModules.Reporting.Model
{
	public abstract class SelectableItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
			}
		}

		private bool isChecked;
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				// Assigning the same value raises no event, which avoids redundant binding
				// updates.
				if (isChecked != value)
				{
					isChecked = value;
					RaisePropertyChanged(nameof(IsChecked));
				}
			}
		}

		private bool isExpanded;
		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}
			set
			{
				if (isExpanded != value)
				{
					isExpanded = value;
					RaisePropertyChanged(nameof(IsExpanded));
				}
			}
		}
	}
}
