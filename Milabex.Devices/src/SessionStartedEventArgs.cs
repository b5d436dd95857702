/*
 * Event data that carries the ISessionHandler passed in when it is constructed.
 */
using System;

namespace Milabex.Devices
{
    public class SessionStartedEventArgs : EventArgs
    {
        public ISessionHandler SessionHandler { get; private set; }

        public SessionStartedEventArgs(ISessionHandler sessionHandler)
        {
            SessionHandler = sessionHandler;
        }
    }
}
