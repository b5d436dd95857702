/*
 * The event key for shell window closing, with ShellWindowEventArgs as its payload.
 */
using System.Windows;

namespace ZENRITIX.Core.Events
{
    public class ShellWindowClosedEvent : PubSubEvent<ShellWindowEventArgs>
    {

    }
}
