// Stands in for MvvmCross (core): the Messenger plugin, MvvmCross.Plugin.Messenger. A
// subscription lives as long as its token: the hub holds the handler only weakly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        private readonly object _keepAlive;

        internal MvxSubscriptionToken(Guid id, Action unsubscribe, object keepAlive)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _keepAlive = keepAlive;
        }

        public Guid Id { get; }

        public void Dispose()
        {
            _unsubscribe();
            GC.KeepAlive(_keepAlive);
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;

        /// <summary>
        /// Delivers to every live subscription of the message type. Main-thread subscriptions run
        /// inline here whether or not the synchronization context is asked for.
        /// </summary>
        void Publish<TMessage>(TMessage message, bool withSynchronizationContext = true) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private enum Delivery { Publisher, MainThread, ThreadPool }

        private sealed class Subscription
        {
            public Guid Id;
            public Type MessageType;
            public WeakReference<Delegate> Action;
            public Delivery Delivery;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// The tag is dropped in this stub, unlike MvvmCross, which keeps it with the subscription
        /// so subscriptions can be looked up by tag.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, Delivery.Publisher);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, Delivery.MainThread);

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, Delivery.ThreadPool);

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, Delivery delivery)
        {
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                MessageType = typeof(TMessage),
                Action = new WeakReference<Delegate>(deliveryAction),
                Delivery = delivery
            };
            lock (_subscriptions) _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(subscription.Id, () => Remove(subscription.Id), deliveryAction);
        }

        private void Remove(Guid id)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Id == id);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage => Remove(token.Id);

        /// <summary>
        /// A null message reaches no subscriber here and raises nothing, unlike MvvmCross, which
        /// throws ArgumentNullException for it.
        /// </summary>
        public void Publish<TMessage>(TMessage message, bool withSynchronizationContext = true) where TMessage : MvxMessage
        {
            List<(Subscription subscription, Delegate action)> targets = new List<(Subscription, Delegate)>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.Action.TryGetTarget(out _));
                // Every subscription whose message type the message is an instance of gets it
                // here, base types included, whereas MvvmCross keys subscriptions by exact message
                // type, so a base-type subscriber there is not reached.
                foreach (var subscription in _subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)))
                    if (subscription.Action.TryGetTarget(out var action))
                        targets.Add((subscription, action));
            }

            foreach (var (subscription, action) in targets)
            {
                if (subscription.Delivery == Delivery.ThreadPool)
                    Task.Run(() => action.DynamicInvoke(message));
                else if (subscription.Delivery == Delivery.MainThread && Mvx.IoCProvider?.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher) == true)
                    dispatcher.ExecuteOnMainThreadAsync(() => action.DynamicInvoke(message));
                else
                    Invoke(action, message);
            }
        }

        private static void Invoke(Delegate action, object message)
        {
            try
            {
                action.DynamicInvoke(message);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
