/*
 * One subscription of a typed event: the action and filter are held through delegate references
 * (weak or strong). The execution strategy is null once either has been collected, which tells
 * EventBase to drop the subscription. Subclasses choose the thread through InvokeAction.
 */
using System;

namespace ZENRITIX.Core.Events
{
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            if (actionReference == null) throw new ArgumentNullException(nameof(actionReference));
            if (!(actionReference.Target is Action<TPayload>))
                throw new ArgumentException("The action reference must hold an Action<" + typeof(TPayload).Name + ">.", nameof(actionReference));
            if (filterReference == null) throw new ArgumentNullException(nameof(filterReference));
            if (!(filterReference.Target is Predicate<TPayload>))
                throw new ArgumentException("The filter reference must hold a Predicate<" + typeof(TPayload).Name + ">.", nameof(filterReference));
            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            Action<TPayload> action = this.Action;
            Predicate<TPayload> filter = this.Filter;
            if (action == null || filter == null)
            {
                return null;
            }
            return arguments =>
            {
                TPayload argument = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    argument = (TPayload)arguments[0];
                }
                if (filter(argument))
                {
                    InvokeAction(action, argument);
                }
            };
        }

        /// <summary>
        /// Runs the action on the publisher's thread.
        /// </summary>
        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }
}
