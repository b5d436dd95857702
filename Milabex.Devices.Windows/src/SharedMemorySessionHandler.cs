/*
 * Plain stand-in for the Windows shared-memory transport: the client-side service that creates the
 * shared memory, and its layout, are not part of this code, so no shared-memory session ever starts
 * here and SessionStarted is never raised. Device sessions run over TCP (TcpIpSessionHandler).
 */
namespace Milabex.Devices.Windows
{
    using System;

    public class SharedMemorySessionHandler
    {
        public event EventHandler<SessionStartedEventArgs> SessionStarted;
    }
}
