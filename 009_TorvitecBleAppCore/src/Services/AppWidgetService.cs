/*
 * Base class that turns message-bus events into home screen widget changes, while subclasses
 * supply the actual widget work. The constructor subscribes to appliance persisted, appliance
 * deleted and logout finished messages. Persisted and deleted messages share one handler, which
 * picks the update operation from the message type. Logout disables all widgets. Dispose releases
 * the subscriptions.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Messages;
using Torvitec.Core;
using MvvmCross.Plugin.Messenger;
using System;

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// Service to manage the home screen widget visibility and interaction
    /// </summary>
    public abstract class AppWidgetService : IDisposable
    {
        private readonly IMvxMessenger _messageBus;

        /// <summary>
        /// Subscription tokens returned by the messenger; keeping them keeps the subscriptions
        /// alive, and disposing them unsubscribes.
        /// </summary>
        private IDisposable _applianceDeletedMessageSubscription;
        private IDisposable _applianceRenameMessageSubscription;
        private IDisposable _appliancePersistedMessageSubscription;
        private IDisposable _logoutFinishedMessageSubscription;

        public AppWidgetService(
            IMvxMessenger messageBus)
        {
            Guard.NotNull(messageBus, nameof(messageBus));

            _messageBus = messageBus;

            _appliancePersistedMessageSubscription = messageBus.Subscribe<AppliancePersistedMessage>(OnApplianceChangedMessage);
            _applianceDeletedMessageSubscription = messageBus.Subscribe<ApplianceDeletedMessage>(OnApplianceChangedMessage);
            _logoutFinishedMessageSubscription = messageBus.Subscribe<LogoutFinishedMessage>(OnUserLogoutMessage);
        }
        
        public abstract void UpdateWidget(IAppliance appliance, WidgetUpdateOperation operation);

        public abstract void DisableAllWidgets();
        
        private void OnUserLogoutMessage(LogoutFinishedMessage logoutFinishedMessage)
        {
            Guard.NotNull(logoutFinishedMessage, nameof(logoutFinishedMessage));

            DisableAllWidgets();
        }

        private void OnApplianceChangedMessage(BaseApplianceMessage applianceMessage)
        {
            Guard.NotNull(applianceMessage, nameof(applianceMessage));

            // Any message other than a deletion, including a persisted message, is treated as a
            // rename.
            var operation = WidgetUpdateOperation.ApplianceRename;

            if (applianceMessage is ApplianceDeletedMessage)
            {
                operation = WidgetUpdateOperation.ApplianceDeletion;
            }
            
            UpdateWidget(applianceMessage.Appliance, operation);
        }

        public void Dispose()
        {
            // Each token is set to null after disposal, so a second Dispose call does nothing.
            _applianceDeletedMessageSubscription?.Dispose();
            _applianceDeletedMessageSubscription = null;

            _appliancePersistedMessageSubscription?.Dispose();
            _appliancePersistedMessageSubscription = null;

            _applianceRenameMessageSubscription?.Dispose();
            _applianceRenameMessageSubscription = null;

            _logoutFinishedMessageSubscription?.Dispose();
            _logoutFinishedMessageSubscription = null;
        }
    }
}
