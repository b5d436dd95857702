/*
 * Waits for one device on a named pipe; when it connects, the session runs as over TCP (the device
 * introduces itself, then headers and bodies both ways) and SessionStarted hands it on.
 */
namespace Milabex.Devices.Windows
{
    using System;
    using System.IO.Pipes;

    public class NamedPipeSessionHandler
    {
        public event EventHandler<SessionStartedEventArgs> SessionStarted;

        private NamedPipeServerStream pipe;

        public NamedPipeSessionHandler(string pipeName)
        {
            pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            pipe.BeginWaitForConnection(Pipe_Connected, null);
        }

        private void Pipe_Connected(IAsyncResult result)
        {
            try
            {
                pipe.EndWaitForConnection(result);
                var sessionHandler = new StreamSessionHandler(pipe);
                SessionStarted?.Invoke(this, new SessionStartedEventArgs(sessionHandler));
            }
            catch (Exception)
            {
                // A client that does not introduce itself as a device gets no session.
                pipe.Dispose();
            }
        }
    }
}
