/*
 * Restores the notification choice of appliances from a backup record; nothing is written on
 * backup. RestoreFrom picks the restored appliances that have SendNotifications on, and stops if
 * there are none or if notifications are already enabled on the device. Otherwise it explains the
 * request in an alert, asks for authorization and, if refused, switches those appliances' flags
 * off and reports this in a toast.
 */
namespace Torvitec.BleApp.Core.Backup.Data
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Models;
    using Torvitec.BleApp.Core.Services;
    using Torvitec.Core;
    using Torvitec.Core.Linq;
    using MvvmCross.Localization;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;

    public class NotificationSettingsBackupDataAdapter : IBackupDataAdapter
    {
        private readonly INotificationService _notificationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxLanguageBinder _languageBinder;

        public NotificationSettingsBackupDataAdapter(
            INotificationService notificationService,
            IUserDialogs userDialogs,
            IMvxLanguageBinder languageBinder)
        {
            Guard.NotNull(notificationService, nameof(notificationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(languageBinder, nameof(languageBinder));

            _notificationService = notificationService;
            _userDialogs = userDialogs;
            _languageBinder = languageBinder;
        }

        /// <summary>
        /// Completes at once and adds nothing to the record.
        /// </summary>
        public Task BackupInto(DataRecord record, IProgressDialog dialog)
        {
            return Task.CompletedTask;
        }

        public async Task RestoreFrom(DataRecord record, IProgressDialog dialog)
        {
            // only proceed if at least one device has notifications enabled
            IAppliance[] appliancesWithNotifications = record.Appliances
                .Where(appliance => appliance.UserConfiguration.SendNotifications)
                .ToArray();
            // An empty selection ends the restore here, so the helpers below always receive at
            // least one appliance.
            if (!appliancesWithNotifications.Any())
            {
                return;
            }

            // request authorization only if it has not been granted yet
            // but do not abort if not granted as we want to restore the config anyway
            if (await _notificationService.AreNotificationsEnabled().ConfigureAwait(false))
            {
                return;
            }

            // The progress dialog, which may be null, is hidden while the alert and the
            // authorization prompt are up and shown again after them.
            dialog?.Hide();
            // The alert task is awaited, so authorization is only requested once the user has
            // dismissed the message.
            await DisplayRequestNotificationAuthorization(appliancesWithNotifications).ConfigureAwait(false);
            if (!await _notificationService.RequestAuthorization().ConfigureAwait(false))
            {
                // A refusal switches the restored flags off again for exactly the appliances that
                // were announced.
                DisabledNotificationsFor(appliancesWithNotifications);
            }
            dialog?.Show();
        }

        private Task DisplayRequestNotificationAuthorization(IAppliance[] appliancesWithNotifications)
        {
            int count = appliancesWithNotifications.Length;
            var names = appliancesWithNotifications
                .Select(appliance => appliance.Name.ToString()).ToArray();
            string msg;
            // A count of zero is not possible, because RestoreFrom returns early when no appliance
            // qualifies.
            if (count == 1)
            {
                msg = _languageBinder.GetText(
                    "backup_restore_appliancenotifications_request_singular", 
                    names.First());
            }
            else
            {
                // For names A, B and C, count 3 joins the first two as "A, B" and passes "C" as a
                // separate argument.
                string delimitedNames = string.Join(", ", names, 0, count - 1);
                msg = _languageBinder.GetText(
                    "backup_restore_appliancenotifications_request_plural", 
                    delimitedNames, names.Last());
            }

            return _userDialogs.AlertAsync(
                msg, _languageBinder.GetText("devicesetting_hetsbt_group_notifications"));
        }

        private void DisabledNotificationsFor(IReadOnlyCollection<IAppliance> appliances)
        {
            appliances.Each(appliance =>
            {
                appliance.UserConfiguration.SendNotifications = false;
            });

            // One appliance uses the singular text; any larger count uses the plural text with the
            // count as its argument.
            if (appliances.Count == 1)
            {
                _userDialogs.Toast(
                    _languageBinder.GetText("backup_restore_appliancenotifications_disabled_singular"));
            }
            else
            {
                _userDialogs.Toast(
                    _languageBinder.GetText("backup_restore_appliancenotifications_disabled_plural", 
                    appliances.Count));
            }
        }
    }
}
