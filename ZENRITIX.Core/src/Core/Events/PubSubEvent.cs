/*
 * A typed event in the aggregator. The Subscribe overloads all fill in defaults and reach the
 * five-argument version, which wraps the action and filter in delegate references, picks a
 * subscription class for the thread option and registers it with InternalSubscribe. Publish hands
 * the payload to InternalPublish, and Unsubscribe and Contains search the Subscriptions list under
 * its lock by comparing the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static ZENRITIX.Core.Events.EventBase;

namespace ZENRITIX.Core.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        #region Public Methods

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread
        /// and they publisher is invoked.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <returns>Subscription token.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            // The defaults are the publisher thread, a weak reference and no filter.
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes a delegate to an event, specifying on which thread to receive the delegate
        /// call should be made.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">An enum indicating on which thread should the subscriber be called. If the event is always published 
        /// on the subscriber's thread, this value is ignored.</param>
        /// <returns>Subscription token.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            // This overload uses a weak reference and no filter.
            return Subscribe(action, threadOption, false);
        }

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread
        /// and they publisher is invoked.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="keepSubscriberReferenceAlive">
        /// When using the default <see cref="ThreadOption.PublisherThread"/> option the Event Aggregator uses a 
        /// <see cref="WeakReference"/> to store the reference to the action. Use this parameter to connect using a 
        /// strong reference instead. Using a strong reference (i.e. <code>true</code> for this parameter) can cause memory 
        /// leaks if you do not take care of unsubscribing the event.
        /// </param>
        /// <returns>Subscription token.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            // This overload runs on the publisher thread with the reference mode chosen by the
            // caller.
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Subscribes a delegate to an event, specifying on which thread to receive the delegate
        /// call should be made.
        /// Note that using a <see cref="ThreadOption.BackgroundThread"/> has the overhead of using a
        /// <see cref="ThreadPool"/> thread.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">An enum indicating on which thread should the subscriber be called. If 
        /// the event is always published on the subscriber's thread, this value is ignored.</param>
        /// <param name="keepSubscriberReferenceAlive">
        /// When using the default <see cref="ThreadOption.PublisherThread"/> option the Event Aggregator uses a 
        /// <see cref="WeakReference"/> to store the reference to the action. Use this parameter to connect using a 
        /// strong reference instead. Using a strong reference (i.e. <code>true</code> for this parameter) can cause memory 
        /// leaks if you do not take care of unsubscribing the event.
        /// </param>
        /// <returns>Subscription token.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            // This overload passes a null filter, so the subscriber is called for every payload.
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Subscribes a delegate to an event, specifying on which thread to receive the delegate
        /// call should be made.
        /// Note that using a <see cref="ThreadOption.BackgroundThread"/> has the overhead of using a
        /// <see cref="ThreadPool"/> thread.<br/>
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">An enum indicating on which thread should the subscriber be called. If the event is always published 
        /// on the subscriber's thread, this value is ignored.</param>
        /// <param name="keepSubscriberReferenceAlive">
        /// When using the default <see cref="ThreadOption.PublisherThread"/> option the Event Aggregator uses a 
        /// <see cref="WeakReference"/> to store the reference to the action. Use this parameter to connect using a 
        /// strong reference instead. Using a strong reference (i.e. <code>true</code> for this parameter) can cause memory 
        /// leaks if you do not take care of unsubscribing the event.
        /// </param>
        /// <param name="filter">The filter predicate to evaluate if the subscriber should be called.</param>
        /// <returns>Subscription token.</returns>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;
            // A caller's filter uses the caller's reference mode. The always-true default is held
            // strongly, because nothing else keeps that anonymous delegate alive.
            if (filter != null)
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            else
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
            // Default is Thread.PublisherThread
            EventSubscription<TPayload> subscription;
            // PublisherThread and any unlisted option get a plain EventSubscription,
            // BackgroundThread uses the thread pool, and UIThread posts through the aggregator's
            // context.
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.UIThread:
                    // SynchronizationContext comes from the aggregator; it is null when the
                    // aggregator was built on a thread without a context.
                    if (SynchronizationContext == null)
                        throw new InvalidOperationException("Resources.EventAggregatorNotConstructedOnUIThread");
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, SynchronizationContext);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            // The returned token is what a caller keeps to identify this subscription.
            return InternalSubscribe(subscription);
        }
        #endregion

        #region Publish

        /// <summary>
        /// Publishes the <see cref="PubSubEvent"/>.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }
        
        #endregion

        #region Unsubscribe
        /// <summary>
        /// Removes the first subscriber matching <see cref="Action{TPayload}"/> from the subscribers' list.
        /// </summary>
        /// <param name="subscriber">Action used when subscribing to the event.</param>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // The search and removal share one lock, so a publish or subscribe on another thread
            // cannot change the list in between. Only the first matching subscription is removed,
            // so an action subscribed twice stays subscribed once.
            lock (Subscriptions)
            {
                // Cast assumes that every entry in the list is an EventSubscription<TPayload>,
                // which covers all three subscription classes created above.
                IEventSubscription eventSubscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
                if (eventSubscription != null)
                {
                    Subscriptions.Remove(eventSubscription);
                }
            }
        }
        #endregion


        #region Contains
        /// <summary>
        /// Checks if the specified subscriber is subscribed to the <see cref="PubSubEvent"/>.
        /// </summary>
        /// <param name="subscriber">Action used when subscribing to the event.</param>
        /// <returns>True if the subscriber is already subscribed.</returns>
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription eventSubscription;
            lock (Subscriptions)
            {
                eventSubscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
            }
            return eventSubscription != null;
        }
        #endregion
    }
}
