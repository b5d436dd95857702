/*
 * Hands out one shared event object per event type and creates it on first request, so every
 * publisher and subscriber of a type uses the same instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZENRITIX.Core.Events
{
    public class EventAggregator : IEventAggregator
    {
        #region Public Methods

        /// <summary>
        /// Gets an instance of an event object of type <typeparamref name="TEventType"/>.
        /// The same instance will be returned if it is requested again.
        /// </summary>
        /// <typeparam name="TEventType">The type of event to get.</typeparam>
        /// <returns>An instance of an event object of type <typeparamref name="TEventType"/>.</returns>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            // Locking the dictionary makes the lookup and insert atomic, so two threads asking at
            // once still get a single instance.
            lock (events)
            {
                EventBase existingEvent = null;
                if (!events.TryGetValue(typeof(TEventType), out existingEvent))
                {
                    TEventType newEvent = new TEventType();
                    // Each new event is given the context captured when the aggregator was built,
                    // and UI-thread subscriptions depend on it.
                    newEvent.SynchronizationContext = syncContext;
                    events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }
                else
                {
                    return (TEventType) existingEvent;
                }
            }
        }

        #endregion

        #region Variable Declarations
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        /// <summary>
        /// This is read on the thread that constructs the aggregator. On a thread with no context
        /// it is null, and UIThread subscriptions then throw.
        /// </summary>
        private readonly SynchronizationContext syncContext = SynchronizationContext.Current;
        #endregion
    }
}
