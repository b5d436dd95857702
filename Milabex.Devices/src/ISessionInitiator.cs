/*
 * Starts a process from a path and reports the resulting session through SessionStarted.
 */
namespace Milabex.Devices
{
    using System;

    public interface ISessionInitiator
    {
        void StartProcess(string path);

        event EventHandler<SessionStartedEventArgs> SessionStarted;
    }
}
