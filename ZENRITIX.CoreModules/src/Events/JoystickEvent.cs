/*
 * Defines a publish/subscribe event carrying a WPF Point position, which the arguments'
 * constructor sets once.
 */
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.Events
{   
    public class JoystickEventArgs : EventArgs
    {
        public Point Position { get; private set; }

        public JoystickEventArgs(Point position)
        {
            Position = position;
        }
    }

    public class JoystickPositionChangedEvent : ZENRITIX.Core.Events.PubSubEvent<JoystickEventArgs>
    {
    }
}
