/*
 * An event subscription that delivers the action through a given SynchronizationContext.
 * PubSubEvent uses it for UI-thread subscribers and passes in the context the aggregator captured.
 */
using System;
using System.Threading;

namespace ZENRITIX.Core.Events
{
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        #region Variable declarations
        /// <summary>
        /// Supplied by PubSubEvent.Subscribe, which throws before construction if the context is
        /// null.
        /// </summary>
        private readonly SynchronizationContext syncContext;
        #endregion
        #region Public Constructors

        /// <summary>                                     
        /// Initializes a new instance of <see cref="DispatcherEventSubscription{TPayload}"/> class.
        /// </summary>                                                                               
        /// <param name="actionReference">Reference to an <see cref="Action{TPayload}"/>.</param>    
        /// <param name="filterReference">Reference to a <see cref="Predicate{TPayload}"/>.</param>  
        /// <param name="context">SynchronizationContext used to execute the action.</param>
        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, SynchronizationContext context)
            : base(actionReference, filterReference)
        {
            syncContext = context;
        }

        #endregion

        #region Overrides of EventSubscription<TPayload>

        /// <summary>
        /// Invokes the associated action with the given <paramref name="argument"/> parameter
        /// using the associated SynchronizationContext.
        /// </summary>
        /// <param name="action">The action created by converting <seealso cref="EventSubscription.GetExecutionStrategy"/></param>
        /// <param name="argument">The <typeparamref name="TPayload"/> object to use as the parameter.</param>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // Post queues the call and returns without waiting. The payload travels as object and
            // is cast back to TPayload inside the queued call.
            syncContext.Post((o) => action((TPayload)o), argument);
        }
        #endregion

    }
}
