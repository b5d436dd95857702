/*
 * Base of every aggregator event (PubSubEvent, 005's FrameworkEvent through ScriptEventBase). It
 * keeps the subscriptions, hands out a token for each, and on publish runs each live
 * subscription's execution strategy, dropping those whose action or filter has been collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZENRITIX.Core.Events
{
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// Set by the aggregator; UIThread subscriptions post through it.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            if (eventSubscription == null) throw new ArgumentNullException(nameof(eventSubscription));
            eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (Subscriptions)
            {
                Subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> executionStrategies = PruneAndReturnStrategies();
            foreach (var executionStrategy in executionStrategies)
            {
                executionStrategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                IEventSubscription subscription = Subscriptions.FirstOrDefault(evt => evt.SubscriptionToken == token);
                if (subscription != null)
                {
                    Subscriptions.Remove(subscription);
                }
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                return Subscriptions.Any(evt => evt.SubscriptionToken == token);
            }
        }

        /// <summary>
        /// Collects the strategies of the live subscriptions under the lock and removes the dead
        /// ones; the strategies run outside the lock, so a subscriber may (un)subscribe.
        /// </summary>
        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            List<Action<object[]>> returnList = new List<Action<object[]>>();
            lock (Subscriptions)
            {
                for (int i = subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> listItem = subscriptions[i].GetExecutionStrategy();
                    if (listItem == null)
                    {
                        subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        returnList.Add(listItem);
                    }
                }
            }
            returnList.Reverse();
            return returnList;
        }
    }
}
