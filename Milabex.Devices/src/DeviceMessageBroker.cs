/*
 * Delivers device messages to callbacks registered per session and message type, or globally per
 * message type. Publish copies the matching callbacks while holding the lock and invokes them
 * after releasing it. As a result, callbacks can subscribe or unsubscribe without deadlock, and
 * they run on the publisher's thread. One lock object, the session dictionary, guards both
 * subscription tables.
 */
using Milabex.Devices.DeviceMessages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Milabex.Devices
{
    public class DeviceMessageBroker
    {
        /// <summary>
        /// Session id, then message type, then callbacks. A callback added twice is stored twice
        /// and runs twice per message.
        /// </summary>
        private Dictionary<Guid, Dictionary<DeviceMessageType, List<Action<IDeviceMessage>>>> subscriptions = new Dictionary<Guid, Dictionary<DeviceMessageType, List<Action<IDeviceMessage>>>>();
        /// <summary>
        /// Global callbacks get every published message of their type, whatever its session.
        /// UnsubscribeAll does not touch them, and no method here removes them.
        /// </summary>
        private Dictionary<DeviceMessageType, List<Action<IDeviceMessage>>> globalSubscriptions = new Dictionary<DeviceMessageType, List<Action<IDeviceMessage>>>();

        public void Publish(Guid sessionId, IDeviceMessage message)
        {
            var actions = new List<Action<IDeviceMessage>>();
            lock (subscriptions)
            {
                // Callbacks for the session are queued before global ones, so they run first.
                if (subscriptions.ContainsKey(sessionId) && subscriptions[sessionId].ContainsKey(message.MessageType))
                    actions.AddRange(subscriptions[sessionId][message.MessageType]);
                if (globalSubscriptions.ContainsKey(message.MessageType))
                    actions.AddRange(globalSubscriptions[message.MessageType]);
            }
            // An exception from one callback skips the remaining callbacks and propagates to the
            // caller of Publish.
            foreach (var action in actions)
            {
                action.Invoke(message);
            }
        }

        public void Subscribe(DeviceMessageType messageType, Action<IDeviceMessage> action)
        {
            lock (subscriptions)
            {
                if (!globalSubscriptions.ContainsKey(messageType))
                {
                    globalSubscriptions.Add(messageType, new List<Action<IDeviceMessage>>());
                }
                globalSubscriptions[messageType].Add(action);
            }
        }

        public void Subscribe(Guid sessionId, DeviceMessageType messageType, Action<IDeviceMessage> action)
        {
            lock (subscriptions)
            {
                if (!subscriptions.ContainsKey(sessionId))
                {
                    subscriptions.Add(sessionId, new Dictionary<DeviceMessageType, List<Action<IDeviceMessage>>>());
                }

                var sessionSubscriptions = subscriptions[sessionId];

                if (!sessionSubscriptions.ContainsKey(messageType))
                {
                    sessionSubscriptions.Add(messageType, new List<Action<IDeviceMessage>>());
                }

                sessionSubscriptions[messageType].Add(action);
            }
        }

        public void Unsubscribe(Guid sessionId, DeviceMessageType messageType, Action<IDeviceMessage> action)
        {
            lock (subscriptions)
            {
                if (subscriptions.ContainsKey(sessionId))
                {
                    var sessionSubscriptions = subscriptions[sessionId];
                    if (sessionSubscriptions.ContainsKey(messageType))
                    {
                        var messageActions = sessionSubscriptions[messageType];
                        // Delegates are matched by equality, so a lambda must be removed using the
                        // same instance that was subscribed. Only the first occurrence is removed,
                        // and emptied lists and dictionaries are kept.
                        if (messageActions.Contains(action))
                        {
                            messageActions.Remove(action);
                        }
                    }
                }
            }
        }

        public void UnsubscribeAll(Guid sessionId)
        {
            lock (subscriptions)
            {
                if (subscriptions.ContainsKey(sessionId))
                {
                    // Removes every per-session callback for the session at once. Publishing to
                    // that session afterwards reaches only global subscribers.
                    subscriptions.Remove(sessionId);
                }
            }
        }
    }
}
