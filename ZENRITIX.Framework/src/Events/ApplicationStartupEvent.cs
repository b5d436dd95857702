/*
 * Declares an event-args type that holds no data, and a typed framework event that carries it.
 */
using System;

namespace ZENRITIX.Framework.Events
{
    public class ApplicationEventArgs : EventArgs
    {
        public ApplicationEventArgs()
        {
            
        }
    }

    public class ApplicationStartupEvent : FrameworkEvent<ApplicationEventArgs>
    {

    }
}
