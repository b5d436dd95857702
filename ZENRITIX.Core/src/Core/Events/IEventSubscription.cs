/*
 * Declares a token-carrying subscription that supplies an Action taking an object array.
 */
using System;

namespace ZENRITIX.Core.Events
{
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        Action<object[]> GetExecutionStrategy();
    }
}
