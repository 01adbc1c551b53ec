// Stands in for MvvmCross (core): MvvmCross.Binding's binding log and the weak subscriptions with
// the generic handler types that the Android adapters and bindings (Torvitec.App.Android) hand in.
using System;
using System.Collections.Specialized;
using System.Windows.Input;
using MvvmCross.Logging;

namespace MvvmCross.Binding
{
    public static class MvxBindingLog
    {
        public static void Trace(string message, params object[] args)
        {
            if (Mvx.IoCProvider?.TryResolve<IMvxLogProvider>(out var logProvider) == true)
                logProvider.GetLogFor("MvxBind").Trace(message, args);
        }
    }
}

namespace MvvmCross.WeakSubscription
{
    public static class MvxGenericHandlerWeakSubscriptionExtensions
    {
        public static IDisposable WeakSubscribe<TSource>(this TSource source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
            where TSource : class, INotifyCollectionChanged
            => new MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>(source, nameof(INotifyCollectionChanged.CollectionChanged), eventHandler);

        public static IDisposable WeakSubscribe<TSource>(this TSource source, EventHandler<EventArgs> eventHandler)
            where TSource : class, ICommand
            => new MvxWeakEventSubscription<ICommand, EventArgs>(source, nameof(ICommand.CanExecuteChanged), eventHandler);
    }
}
