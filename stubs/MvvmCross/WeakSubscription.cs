// Stands in for MvvmCross (core): MvvmCross.WeakSubscription, event subscriptions that hold the
// handler's owner only weakly: once it is collected, the next event removes the subscription.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace MvvmCross.WeakSubscription
{
    public class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable where TSource : class
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _eventHandlerMethod;
        private readonly WeakReference<TSource> _sourceReference;
        private readonly EventInfo _sourceEventInfo;
        private readonly Delegate _ourEventHandler;
        private bool _subscribed;

        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
            : this(source, FindEvent(typeof(TSource), sourceEventName), targetEventHandler)
        {
        }

        protected MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, Delegate targetEventHandler)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            _sourceReference = new WeakReference<TSource>(source);
            _sourceEventInfo = sourceEventInfo;
            _eventHandlerMethod = targetEventHandler.GetMethodInfo();
            _targetReference = new WeakReference(targetEventHandler.Target);
            _ourEventHandler = Delegate.CreateDelegate(sourceEventInfo.EventHandlerType, this,
                typeof(MvxWeakEventSubscription<TSource, TEventArgs>).GetMethod(nameof(OnSourceEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _sourceEventInfo.AddEventHandler(source, _ourEventHandler);
            _subscribed = true;
        }

        /// <summary>Finds the event on the type or, for an interface, on the interfaces it extends.</summary>
        protected static EventInfo FindEvent(Type type, string eventName)
        {
            var eventInfo = type.GetEvent(eventName);
            if (eventInfo == null && type.IsInterface)
                foreach (var baseInterface in type.GetInterfaces())
                    if ((eventInfo = baseInterface.GetEvent(eventName)) != null)
                        break;
            return eventInfo ?? throw new ArgumentException($"Event {eventName} not found on {type.Name}");
        }

        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            var target = _targetReference.Target;
            if (target == null && !_eventHandlerMethod.IsStatic)
            {
                RemoveEventHandler();
                return;
            }
            _eventHandlerMethod.Invoke(target, new object[] { sender, e });
        }

        private void RemoveEventHandler()
        {
            if (!_subscribed) return;
            if (_sourceReference.TryGetTarget(out var source))
                _sourceEventInfo.RemoveEventHandler(source, _ourEventHandler);
            _subscribed = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing) RemoveEventHandler();
        }
    }

    public class MvxWeakEventSubscription<TSource> : MvxWeakEventSubscription<TSource, EventArgs> where TSource : class
    {
        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler targetEventHandler)
            : base(source, FindEvent(typeof(TSource), sourceEventName), targetEventHandler)
        {
        }
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, FindEvent(typeof(INotifyPropertyChanged), nameof(INotifyPropertyChanged.PropertyChanged)), targetEventHandler)
        {
        }
    }

    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> targetEventHandler)
            : base(source, FindEvent(typeof(INotifyCollectionChanged), nameof(INotifyCollectionChanged.CollectionChanged)), targetEventHandler)
        {
        }
    }

    /// <summary>Passes on only the changes of one property (or of all, an empty name).</summary>
    public class MvxNamedNotifyPropertyChangedEventSubscription<T> : MvxNotifyPropertyChangedEventSubscription
    {
        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : this(source, new NamedFilter(propertyName, targetEventHandler))
        {
        }

        /// <summary>
        /// The base subscription's weak target here is the filter, not the handler's owner. The
        /// filter is kept alive through this subscription, which the source's event holds. So once
        /// the owner is collected, the filter only stops calling it, and the subscription stays
        /// attached to the source until it is disposed. The library's named subscription holds the
        /// owner weakly itself and removes the handler on the next event, as the other
        /// subscriptions do.
        /// </summary>
        private MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, NamedFilter filter)
            : base(source, filter.OnChanged)
        {
            _filter = filter;
        }

        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : this(source, ((MemberExpression)property.Body).Member.Name, targetEventHandler)
        {
        }

        // Only this field holds the filter; the filter holds the handler's owner weakly.
        private readonly NamedFilter _filter;

        private sealed class NamedFilter
        {
            private readonly string _propertyName;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public NamedFilter(string propertyName, EventHandler<PropertyChangedEventArgs> handler)
            {
                _propertyName = propertyName;
                _target = new WeakReference(handler.Target);
                _method = handler.GetMethodInfo();
            }

            public void OnChanged(object sender, PropertyChangedEventArgs e)
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _propertyName)
                    return;
                var target = _target.Target;
                if (target != null || _method.IsStatic)
                    _method.Invoke(target, new object[] { sender, e });
            }
        }
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);

        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, property, eventHandler);

        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, string property, EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, property, eventHandler);

        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
            => new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);

        public static MvxWeakEventSubscription<ICommand, EventArgs> WeakSubscribe(this ICommand source, EventHandler<EventArgs> eventHandler)
            => new MvxWeakEventSubscription<ICommand, EventArgs>(source, nameof(ICommand.CanExecuteChanged), eventHandler);

        public static MvxWeakEventSubscription<IMvxInteraction> WeakSubscribe(this IMvxInteraction source, EventHandler eventHandler)
            => new MvxWeakEventSubscription<IMvxInteraction>(source, nameof(IMvxInteraction.Requested), eventHandler);

        public static MvxWeakEventSubscription<IMvxInteraction<T>, MvxValueEventArgs<T>> WeakSubscribe<T>(this IMvxInteraction<T> source, EventHandler<MvxValueEventArgs<T>> eventHandler)
            => new MvxWeakEventSubscription<IMvxInteraction<T>, MvxValueEventArgs<T>>(source, nameof(IMvxInteraction<T>.Requested), eventHandler);

        public static MvxWeakEventSubscription<TSource> WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler) where TSource : class
            => new MvxWeakEventSubscription<TSource>(source, eventName, eventHandler);

        public static MvxWeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler) where TSource : class
            => new MvxWeakEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
    }
}
