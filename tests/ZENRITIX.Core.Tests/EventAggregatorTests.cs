using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;
using ZENRITIX.Core.Events;

namespace ZENRITIX.Core.Tests
{
    public class NumberEvent : PubSubEvent<int> { }

    public class EventAggregatorTests
    {
        private class Subscriber
        {
            public readonly List<int> Received = new List<int>();

            public void OnNumber(int value)
            {
                Received.Add(value);
            }
        }

        [Fact]
        public void PublishReachesFilteredSubscriberOnPublisherThread()
        {
            var aggregator = new EventAggregator();
            var received = new List<int>();
            int subscriberThread = -1;
            aggregator.GetEvent<NumberEvent>().Subscribe(v => { received.Add(v); subscriberThread = Thread.CurrentThread.ManagedThreadId; },
                ThreadOption.PublisherThread, true, v => v > 5);

            aggregator.GetEvent<NumberEvent>().Publish(3);
            aggregator.GetEvent<NumberEvent>().Publish(7);

            Assert.Equal(new[] { 7 }, received);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, subscriberThread);
        }

        [Fact]
        public void BackgroundSubscriberRunsOnAnotherThread()
        {
            var aggregator = new EventAggregator();
            var done = new ManualResetEventSlim();
            int subscriberThread = -1;
            aggregator.GetEvent<NumberEvent>().Subscribe(v => { subscriberThread = Thread.CurrentThread.ManagedThreadId; done.Set(); },
                ThreadOption.BackgroundThread, true);

            aggregator.GetEvent<NumberEvent>().Publish(1);

            Assert.True(done.Wait(5000));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, subscriberThread);
        }

        [Fact]
        public void UnsubscribedActionAndDisposedTokenReceiveNothing()
        {
            var evt = new EventAggregator().GetEvent<NumberEvent>();
            var byAction = new Subscriber();
            var byToken = new Subscriber();
            Action<int> action = byAction.OnNumber;
            evt.Subscribe(action, true);
            SubscriptionToken token = evt.Subscribe(byToken.OnNumber, true);

            evt.Unsubscribe(action);
            token.Dispose();
            evt.Publish(4);

            Assert.False(evt.Contains(action));
            Assert.False(evt.Contains(token));
            Assert.Empty(byAction.Received);
            Assert.Empty(byToken.Received);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference SubscribeWeakly(NumberEvent evt, Subscriber strong)
        {
            var weak = new Subscriber();
            evt.Subscribe(weak.OnNumber);
            evt.Subscribe(strong.OnNumber);
            return new WeakReference(weak);
        }

        [Fact]
        public void WeakSubscriptionIsDroppedAfterCollection()
        {
            var evt = new EventAggregator().GetEvent<NumberEvent>();
            var strong = new Subscriber();
            WeakReference weak = SubscribeWeakly(evt, strong);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(weak.IsAlive);

            evt.Publish(9);
            Assert.Equal(new[] { 9 }, strong.Received);
        }
    }
}
