// Stands in for the event aggregator of the Prism.Core package (Prism.Events): IEventAggregator, EventAggregator,
// EventBase, PubSubEvent, PubSubEvent<TPayload>, SubscriptionToken and ThreadOption.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        // The context of the thread that builds the aggregator (the UI thread at start) receives UIThread subscriptions.
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    var newEvent = new TEventType { SynchronizationContext = _syncContext };
                    _events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }

                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// The token is empty here, whereas Prism's token is IDisposable and disposing it unsubscribes;
    /// this stub also has no Unsubscribe, Contains or subscription filters, so a subscription ends
    /// only when a weakly held subscriber is collected.
    /// </summary>
    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken Subscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false)
        {
            var subscription = new Subscription(action, threadOption, keepSubscriberReferenceAlive);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        protected void Publish(Action<Delegate> invoke)
        {
            List<Subscription> subscriptions;
            lock (_subscriptions)
            {
                // Subscribers that were collected (the subscriptions hold them weakly unless asked to
                // keep them alive) are dropped.
                _subscriptions.RemoveAll(s => !s.IsAlive);
                subscriptions = new List<Subscription>(_subscriptions);
            }

            foreach (var subscription in subscriptions)
            {
                var action = subscription.CreateDelegate();
                if (action == null)
                    continue;

                switch (subscription.ThreadOption)
                {
                    // When no context was captured, a UIThread subscriber runs on the publishing
                    // thread here, whereas Prism throws InvalidOperationException when such a
                    // subscription is made.
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => invoke(action), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            private readonly WeakReference _target;
            private readonly Delegate _strongAction;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            {
                ThreadOption = threadOption;
                if (action.Target == null || keepSubscriberReferenceAlive)
                {
                    _strongAction = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public ThreadOption ThreadOption { get; }

            public bool IsAlive => _strongAction != null || _target.IsAlive;

            public Delegate CreateDelegate()
            {
                if (_strongAction != null)
                    return _strongAction;
                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
        {
            return base.Subscribe(action, threadOption);
        }

        public void Publish()
        {
            base.Publish(action => ((Action)action)());
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return base.Subscribe(action, threadOption);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return base.Subscribe(action, threadOption, keepSubscriberReferenceAlive);
        }

        public void Publish(TPayload payload)
        {
            base.Publish(action => ((Action<TPayload>)action)(payload));
        }
    }
}
