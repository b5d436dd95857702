using Milabex.WPF.Services;


namespace ZENRITIX.Core.Events
{
	/// <summary>
	/// This event is raised just before the shell window is closed down.
	/// </summary>
	public class ShellWindowClosingEvent : PubSubEvent<ShellWindowEventArgs>{}
}
