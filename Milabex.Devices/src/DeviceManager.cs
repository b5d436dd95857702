/*
 * Tracks device sessions announced by a session initiator, publishes their messages to a message
 * broker, and sends commands to them, optionally waiting for a matching response. A new session is
 * registered once, announced with a DeviceConnectedMessage, and given a background heartbeat loop.
 * The loop repeatedly sends a heartbeat request and waits for its response. A failed or timed-out
 * heartbeat cancels that session's pending commands and ends the loop. Pending awaited commands
 * are tracked by command id in two dictionaries under one lock, so they can be cancelled singly,
 * per session, or all at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Milabex.Devices.DeviceCommands;
using Milabex.Devices.DeviceMessages;
using System.Threading;

namespace Milabex.Devices
{
    public class DeviceManager
    {
        /// <summary>
        /// Subscribers listen here for connection announcements and for every message the sessions
        /// raise.
        /// </summary>
        public DeviceMessageBroker MessageBroker = new DeviceMessageBroker();
        private ISessionInitiator sessionInitiator;

        /// <summary>
        /// Milliseconds a heartbeat request may wait for its response before it counts as failed.
        /// </summary>
        private const int HEARTBEAT_TIMEOUT_DURATION = 5000;
        /// <summary>
        /// Pause in milliseconds after each successful heartbeat before the next request.
        /// </summary>
        private const int HEARTBEAT_UPDATE_DURATION = 5000;

        /// <summary>
        /// Polling interval in milliseconds while waiting for a response, so an outcome is noticed
        /// up to about 100 ms late.
        /// </summary>
        private const int COMMAND_RESPONSE_WAIT_UPDATE_DURATION = 100;

        /// <summary>
        /// Session handlers keyed by session id, filled only by CreateSession.
        /// </summary>
        private Dictionary<Guid, ISessionHandler> activeSessions = new Dictionary<Guid, ISessionHandler>();

        /// <summary>
        /// Cancellation sources for commands currently awaited in SendCommandAndAwaitResponseAsync.
        /// This dictionary is also the lock object guarding both itself and commandSessions.
        /// </summary>
        private Dictionary<Guid, CancellationTokenSource> commandCancellationTokens = new Dictionary<Guid, CancellationTokenSource>();

        /// <summary>
        /// Maps each pending command id to its session id, so CancelSessionCommands can find a
        /// session's commands.
        /// </summary>
        private Dictionary<Guid, Guid> commandSessions = new Dictionary<Guid, Guid>();

        private Dictionary<Guid, SessionHeartbeatState> sessionHeartbeatStates = new Dictionary<Guid, SessionHeartbeatState>();

        public DeviceManager(ISessionInitiator sessionInitiator)
        {
            this.sessionInitiator = sessionInitiator;
            // Sessions enter this manager only through this event.
            this.sessionInitiator.SessionStarted += SessionInitiator_SessionStarted;
        }

        public void Shutdown()
        {
            CancelAllCommands();
            StopAllSessionHeartbeats();
        }

        public List<ISessionHandler> ListDevices()
        {
            return activeSessions.Values.ToList();
        }

        public ISessionHandler GetDevice(Guid sessionId)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown session id.
            return activeSessions[sessionId];
        }

        private void SessionInitiator_SessionStarted(object sender, SessionStartedEventArgs e)
        {
            var sessionHandler = e.SessionHandler;
            // A parameter change on the session's device becomes a SetDeviceParameterCommand sent
            // back to that same session.
            sessionHandler.DeviceParameterChanged += SessionHandler_DeviceParameterChanged;
            CreateSession(sessionHandler);
        }

        private void SessionHandler_DeviceParameterChanged(object sender, DeviceParameterChangedEventArgs e)
        {
            var sessionHandler = sender as ISessionHandler;
            SendCommand(sessionHandler.SessionId, new SetDeviceParameterCommand() { DeviceParameter = e.Parameter });
        }

        private void CreateSession(ISessionHandler sessionHandler)
        {
            // A repeated session id is ignored, so each session is announced and heartbeated once.
            if (!activeSessions.ContainsKey(sessionHandler.SessionId))
            {
                activeSessions.Add(sessionHandler.SessionId, sessionHandler);
                sessionHandler.MessageReceived += SessionHandler_MessageReceived;
                MessageBroker.Publish(sessionHandler.SessionId, new DeviceConnectedMessage()
                {
                    SessionId = sessionHandler.SessionId,
                    DeviceSpecification = sessionHandler.DeviceSpecification
                });
                // Started last, after the handler is in activeSessions, because the heartbeat's
                // SendCommand looks the handler up there.
                StartSessionHeartbeat(sessionHandler.SessionId);
            }
        }

        private void CloseSession(Guid sessionId)
        {
            // Unhooks message forwarding, drops all broker subscriptions for the session, and
            // stops its heartbeat.
            if (activeSessions.ContainsKey(sessionId))
            {
                activeSessions[sessionId].MessageReceived -= SessionHandler_MessageReceived;
                MessageBroker.UnsubscribeAll(sessionId);
                StopSessionHeartbeat(sessionId);
            }
        }

        private void StartSessionHeartbeat(Guid sessionId)
        {
            // Throws DeviceManagerException if this session already has heartbeat state.
            if (!sessionHeartbeatStates.ContainsKey(sessionId))
            {
                var sessionHeartbeatState = new SessionHeartbeatState()
                {
                    CancellationToken = new CancellationTokenSource(),
                    HeartbeatRunning = true
                };

                sessionHeartbeatStates.Add(sessionId, sessionHeartbeatState);

                var sessionHeartbeatTask = Task.Run(async () =>
                {
                    // The loop ends when HeartbeatRunning is cleared. That happens on a failed
                    // response or on any exception, including the TaskCanceledException from
                    // Task.Delay when StopSessionHeartbeat cancels the token.
                    while (sessionHeartbeatState.HeartbeatRunning)
                    {
                        try
                        {
                            var heartbeatCommand = new RequestHeartbeatCommand();
                            // A timeout comes back as an unsuccessful response rather than an
                            // exception, so it is handled by the branch below.
                            var commandResponse = await SendCommandAndAwaitResponseAsync(sessionId, heartbeatCommand, HEARTBEAT_TIMEOUT_DURATION);

                            if (!commandResponse.Success)
                            {
                                // A missed heartbeat is treated as a lost session, so every
                                // command still awaiting a reply from it is cancelled.
                                CancelSessionCommands(sessionId);
                                sessionHeartbeatState.HeartbeatRunning = false;
                            }
                            else
                            {
                                // Example: a heartbeat answered after 200 ms is followed by this
                                // 5000 ms pause, so requests go out about every 5.3 s once polling
                                // delays are included.
                                await Task.Delay(HEARTBEAT_UPDATE_DURATION, sessionHeartbeatState.CancellationToken.Token);
                            }

                            if (sessionHeartbeatState.CancellationToken.IsCancellationRequested)
                            {
                                sessionHeartbeatState.HeartbeatRunning = false;
                            }
                        }
                        catch (Exception)
                        {
                            sessionHeartbeatState.HeartbeatRunning = false;
                        }
                    }
                }, sessionHeartbeatState.CancellationToken.Token);
            }
            else
            {
                throw new DeviceManagerException("Device manager session heartbeat already running");
            }
        }

        private void StopSessionHeartbeat(Guid sessionId)
        {
            // Cancelling wakes the loop from its Task.Delay. A heartbeat wait already in progress
            // does not observe this token and runs to its own end.
            sessionHeartbeatStates[sessionId].CancellationToken.Cancel();
        }

        private void StopAllSessionHeartbeats()
        {
            foreach (var sessionId in sessionHeartbeatStates.Keys)
            {
                StopSessionHeartbeat(sessionId);
            }
        }

        private void SessionHandler_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // The message is republished under the session id carried in the event arguments.
            MessageBroker.Publish(e.SessionId, e.Message);
        }

        public void StartLocalSession(string controllerPath)
        {
            // Only asks the initiator to start a process. A session is registered only when
            // SessionStarted is raised.
            this.sessionInitiator.StartProcess(controllerPath);
        }

        public void SendCommand(Guid sessionId, IDeviceCommand command)
        {
            // An id supplied by the caller is kept; otherwise a new one is written into the
            // command, where the caller can read it afterwards.
            if (command.CommandId == Guid.Empty)
            {
                command.CommandId = Guid.NewGuid();
            }
            GetHandlerForSession(sessionId).SendCommand(command);
        }

        /// <summary>
        /// Sends a command and polls every 100 ms until one of three things happens: a matching
        /// response arrives, CancelCommand cancels it, or timeout milliseconds pass. A timeout of 0
        /// waits indefinitely. Cancellation and timeout return a failure response instead of
        /// throwing.
        /// </summary>
        public async Task<DeviceCommandResponseMessage> SendCommandAndAwaitResponseAsync(Guid sessionId, IDeviceCommand command, int timeout)
        {
            if (command.CommandId == Guid.Empty)
            {
                command.CommandId = Guid.NewGuid();
            }

            var commandCancellationTokenSource = new CancellationTokenSource();
            lock (commandCancellationTokens)
            {
                // Add throws if this command id is already pending, for example when the same
                // command object is awaited twice at once.
                commandCancellationTokens.Add(command.CommandId, commandCancellationTokenSource);
                commandSessions.Add(command.CommandId, sessionId);
            }

            object responseLock = new object();
            DeviceCommandResponseMessage response = null;

            // Runs on whatever thread publishes to the broker. It only stores the response; the
            // polling loop picks it up.
            Action<IDeviceMessage> messageResponseHandler = message =>
            {
                if (message.MessageType == DeviceMessageType.DeviceCommandResponse && message.CommandId == command.CommandId)
                {
                    lock (responseLock)
                    {
                        response = (DeviceCommandResponseMessage)message;
                    }
                }
            };

            try
            {
                // Subscribing before the command is sent ensures a very fast response is not
                // missed.
                MessageBroker.Subscribe(sessionId, DeviceMessageType.DeviceCommandResponse, messageResponseHandler);
                bool timedOut = false;
                bool responseReceived = false;
                bool commandCancelled = false;

                await Task.Run(async () =>
                    {
                        // The timeout is measured from just before the send.
                        var commandSentTime = DateTime.Now;

                        SendCommand(sessionId, command);

                        while (!timedOut && !responseReceived && !commandCancelled)
                        {
                            lock (responseLock)
                            {
                                if (response != null)
                                {
                                    responseReceived = true;
                                }
                            }

                            // A response takes priority over cancellation and timeout when they
                            // are seen in the same poll.
                            if (!responseReceived)
                            {
                                if (commandCancellationTokenSource.Token.IsCancellationRequested)
                                {
                                    commandCancelled = true;
                                }
                                else if (timeout != 0 && (DateTime.Now - commandSentTime).TotalMilliseconds > timeout)
                                {
                                    // Example: with timeout 5000 and no reply, the first poll
                                    // after 5000 ms have elapsed sets this, so the call returns
                                    // after roughly 5000 to 5200 ms.
                                    timedOut = true;
                                }
                            }

                            // This delay also runs after an exit condition is set, so every
                            // outcome is returned one further interval after it is detected.
                            await Task.Delay(COMMAND_RESPONSE_WAIT_UPDATE_DURATION);
                        }
                    });

                // The failure responses built here carry no CommandId; the response returned below
                // is the message received from the broker.
                if (commandCancelled)
                    return new DeviceCommandResponseMessage() { Success = false, DeviceErrorType = DeviceErrorType.CommandCancelled };
                else if (timedOut)
                    return new DeviceCommandResponseMessage() { Success = false, DeviceErrorType = DeviceErrorType.CommandResponseTimeout };
                else if (responseReceived)
                    return response;
                else
                    throw new Exception("Should not be possible to get here");
            }
            finally
            {
                // Runs whether the wait ends normally or SendCommand throws, so no subscription or
                // pending entry outlives the call.
                MessageBroker.Unsubscribe(sessionId, DeviceMessageType.DeviceCommandResponse, messageResponseHandler);
                lock (commandCancellationTokens)
                {
                    commandCancellationTokens.Remove(command.CommandId);
                    commandSessions.Remove(command.CommandId);
                }
            }
        }

        /// <summary>
        /// Unknown or completed command ids are ignored. Monitor locks are re-entrant, so callers
        /// already holding this lock can call this method.
        /// </summary>
        public void CancelCommand(Guid commandId)
        {
            lock (commandCancellationTokens)
            {
                if (commandCancellationTokens.ContainsKey(commandId))
                {
                    commandCancellationTokens[commandId].Cancel();
                }
            }
        }

        public void CancelAllCommands()
        {
            lock (commandCancellationTokens)
            {
                // Cancel does not change the dictionary, and waiters remove their entries only
                // under this same lock, so enumerating Keys here is stable.
                foreach (var cancellationTokenKey in commandCancellationTokens.Keys)
                {
                    CancelCommand(cancellationTokenKey);
                }
            }
        }

        private void CancelSessionCommands(Guid sessionId)
        {
            lock (commandCancellationTokens)
            {
                // The Where query is lazy and is enumerated while the lock is held.
                foreach (var commandSession in commandSessions.Where(commandSession => commandSession.Value == sessionId))
                {
                    CancelCommand(commandSession.Key);
                }
            }
        }

        private ISessionHandler GetHandlerForSession(Guid sessionId)
        {
            // Throws KeyNotFoundException when the session id is not registered.
            return activeSessions[sessionId];
        }
    }
}
