using System;
using ZENRITIX.Core.ViewModels;


namespace ZENRITIX.Core.Events
{
	/// <summary>
	/// Event args for tool items.
	/// </summary>
	public class ToolItemEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the view model for the tool item.
		/// </summary>
		public ToolItemViewModel ViewModel { get; private set; }

		/// <summary>
		/// Initializes a new instance of the ToolItemEventArgs class.
		/// </summary>
		/// <param name="viewModel">The viewmodel.</param>
		public ToolItemEventArgs(ToolItemViewModel viewModel)
		{
			ViewModel = viewModel;
		}
	}

	/// <summary>
	/// This event is raised when a tool item is opened.
	/// </summary>
	public class ToolItemOpenedEvent : PubSubEvent<ToolItemEventArgs> { }

	/// <summary>
	/// This event is raised when a tool item is actived.
	/// </summary>
	public class ToolItemActivatedEvent : PubSubEvent<ToolItemEventArgs> { }

	/// <summary>
	/// This event is raised when a tool item is deactived.
	/// </summary>
	public class ToolItemDeactivatedEvent : PubSubEvent<ToolItemEventArgs> { }

	/// <summary>
	/// This event is raised when a tool item is closed.
	/// </summary>
	public class ToolItemClosedEvent : PubSubEvent<ToolItemEventArgs> { }

	/// <summary>
	/// This event is raised when a tool item is closing.
	/// </summary>
	public class ToolItemClosingEvent : PubSubEvent<ToolItemEventArgs> { }

}
