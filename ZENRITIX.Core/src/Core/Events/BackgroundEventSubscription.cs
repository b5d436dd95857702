/*
 * An event subscription that runs the subscriber's action on a thread-pool thread instead of the
 * publisher's thread.
 */
using System;
using System.Threading;

namespace ZENRITIX.Core.Events
{
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        { }

        #region Overrides of EventSubscription<TPayload>

        /// <summary>
        /// Invokes the associated action with the given <paramref name="argument"/> parameter
        /// using the thread pool.
        /// </summary>
        /// <param name="action">The action created by converting <seealso cref="EventSubscription.GetExecutionStrategy"/></param>
        /// <param name="argument">The <typeparamref name="TPayload"/> object to use as the parameter.</param>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // The publisher returns at once without waiting. Several subscribers may run at the
            // same time, in no fixed order, and on threads other than the publisher's.
            ThreadPool.QueueUserWorkItem(o =>
            {
                action(argument);
            });
        }

        #endregion
    }
}
