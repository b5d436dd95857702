/*
 * Typed publish/subscribe event in which every Subscribe overload ends in one virtual method. That
 * method wraps the handler and an optional filter in delegate references, picks a subscription
 * kind from the thread option, and registers it with the base class. Publish hands the payload
 * straight to the base, which dispatches it to the stored subscriptions. Unsubscribe and Contains
 * search the shared Subscriptions list under a lock on that list and match subscriptions by
 * delegate equality.
 */
using System;
using System.Linq;
using ZENRITIX.Core.Events;

namespace ZENRITIX.Framework.Events
{
    public class FrameworkEvent<TPayload> : ScriptEventBase
    {
        /// <summary>
        /// The shorter overloads fill in defaults step by step: publisher-thread delivery, false
        /// for keeping the subscriber alive, and no filter.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // The same keepSubscriberReferenceAlive flag governs both the action and a
            // caller-supplied filter.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;
            if (filter != null)
            {
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            }
            else
            {
                // With no filter, an accept-all predicate is used so every subscription always has
                // a filter to call. It is held with the keep-alive flag set, since no subscriber
                // object holds this anonymous delegate.
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
            }

            IEventSubscription subscription;
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.UIThread:
                    // UI-thread delivery needs the SynchronizationContext held by the base class.
                    // If it is null, the call throws InvalidOperationException and no token is
                    // returned.
                    if (this.SynchronizationContext == null)
                    {
                        throw new InvalidOperationException("Resources.EventAggregatorNotConstructedOnUIThread");
                    }

                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, this.SynchronizationContext);
                    break;
                // Unrecognised ThreadOption values fall back to publisher-thread delivery.
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            return base.InternalSubscribe(subscription);
        }

        public virtual void Publish(TPayload payload)
        {
            base.InternalPublish(payload);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // The lock is on the Subscriptions list itself, the same object Contains locks, so the
            // search and the removal happen as one step relative to those callers.
            lock (Subscriptions)
            {
                // Only the first subscription whose delegate equals the subscriber is removed. An
                // action subscribed twice therefore needs two calls.
                IEventSubscription actionToRemove = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => (Delegate)evt.Action == (Delegate)subscriber);
                if (actionToRemove != null)
                {
                    Subscriptions.Remove(actionToRemove);
                }
            }

        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription actionToFind;
            lock (Subscriptions)
            {
                actionToFind = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => (Delegate)evt.Action == (Delegate)subscriber);
            }

            return actionToFind != null;
        }
    }
}
