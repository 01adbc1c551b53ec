/*
 * Decides which permissions of a permission set apply to the running platform and OS version, and
 * walks the user through granting them. A set's attributes are filtered by permissionSelector.
 * EnsureHasPermissionsAsync then reads the current statuses, shows one combined rationale alert
 * and requests each denied permission on the main thread. It re-reads the statuses, offers the
 * settings screen for disabled permissions and shows an alert for restricted ones. Dialog texts
 * are translation keys resolved through the language binder, and NotifyPermissionsChanged lets
 * other components raise PermissionsChanged for subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.System;
using Torvitec.Core;
using Torvitec.Core.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Localization;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Torvitec.App.Core.Services.Permissions
{
    public class PermissionsService : IPermissionsService, IPermissionsChangedNotifier
    {
        public event EventHandler? PermissionsChanged;

        private readonly IUserDialogs _dialogs;
        private readonly IMvxLanguageBinder _translations;
        private readonly IPlatformSettingsService _platformSettings;
        private readonly IEssentialsDeviceInfoService _deviceInfo;
        private readonly ILogger _logger;
        private readonly IMvxMainThreadAsyncDispatcher _mvxMainThreadDispatcher;
        /// <summary>
        /// Decides whether an attribute applies here. With no OnlyOn list it applies, whatever
        /// MinVersion and MaxVersion say. With a list it applies only when the current platform is
        /// in the list and the major OS version is within the attribute's range. For example,
        /// OnlyOn {P} with range 10 to 12 keeps the attribute on P at major 11, but drops it on P
        /// at major 9 and on any other platform. Being a field initializer, the lambda cannot reach
        /// _deviceInfo, so it resolves device info from the container on every call.
        /// </summary>
        private Func<RequiresPermission, bool> permissionSelector = (RequiresPermission permissionAttribute) =>
        {
            var deviceInfo = Mvx.IoCProvider.Resolve<IEssentialsDeviceInfoService>();
            if (permissionAttribute.OnlyOn != null && permissionAttribute.OnlyOn.Contains(deviceInfo.Platform))
            {
                if (deviceInfo.Version.Major.InRange(permissionAttribute.MinVersion, permissionAttribute.MaxVersion))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (permissionAttribute.OnlyOn != null && !permissionAttribute.OnlyOn.Contains(deviceInfo.Platform))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        };

        public PermissionsService(IUserDialogs dialogs, IMvxLanguageBinder translations, IPlatformSettingsService platformSettings, IEssentialsDeviceInfoService deviceInfo, ILogger logger, IMvxMainThreadAsyncDispatcher mvxMainThreadDispatcher)
        {
            Guard.NotNull(dialogs, nameof(dialogs));
            Guard.NotNull(translations, nameof(translations));
            Guard.NotNull(platformSettings, nameof(platformSettings));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(mvxMainThreadDispatcher, nameof(mvxMainThreadDispatcher));

            _dialogs = dialogs;
            _translations = translations;
            _platformSettings = platformSettings;
            _deviceInfo = deviceInfo;
            _logger = logger;
            _mvxMainThreadDispatcher = mvxMainThreadDispatcher;
        }

        public IEnumerable<BasePermission> PermissionsInSet(PermissionSetItem permissions)
        {
            // Only attributes that pass permissionSelector contribute, each yielding its
            // Permission; the filter runs lazily, so the result reflects the device at the time it
            // is enumerated.
            return RelevantPermissionsInSet(permissions).Select(attr => attr.Permission);
        }

        public async Task<bool> EnsureHasPermissionsAsync(PermissionSetItem permissions)
        {
            Guard.NotNull(permissions, nameof(permissions));

            Introduction introductionAttribute;
            // Maps each relevant permission to its rationale translation key; ToDictionary throws
            // if two relevant attributes carry equal permissions.
            var requiredPermissionsAndRationales = RelevantPermissionsInSet(permissions, out introductionAttribute)
                                                    .ToDictionary(attr => attr.Permission, attr => attr.Rationale);

            // The introduction is set and checked by RelevantPermissionsInSet before it returns,
            // so it is available here.
            return await EnsureHasPermissionsAsync(introductionAttribute.RationaleIntroduction, requiredPermissionsAndRationales);
        }

        public async Task<bool> IsPermissionGranted(PermissionSetItem permission)
        {
            Guard.NotNull(permission, nameof(permission));

            // Only the permissions relevant to the current platform and version are checked. A set
            // with none of them left is reported as granted.
            var status = await PermissionStatusCollection.ForPermissions(RelevantPermissionsInSet(permission)
                .Select(attr => attr.Permission))
                .ConfigureAwait(false);

            return status.AreAllGranted;
        }

        public void NotifyPermissionsChanged()
        {
            _logger.LogTrace("Informing about changed permissions");
            // Null-conditional, so a call with no subscribers does nothing.
            PermissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private async Task<bool> EnsureHasPermissionsAsync(string rationaleIntroduction, IDictionary<BasePermission, string> requiredPermissionsAndRationales)
        {
            // A set with nothing relevant for this device counts as granted, and no status is read
            // and no dialog is shown.
            if (requiredPermissionsAndRationales.Count == 0)
            {
                return true;
            }

            var requiredPermissions = requiredPermissionsAndRationales.Keys;
            var status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);

            var showedDeniedRationales = false;
            IList<string> rationales = new List<string>();

            // The status dump is built only when trace logging is on, which avoids the string work
            // otherwise.
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                var logMessage = new StringBuilder().AppendLine("Current permission status:");
                foreach (var permission in requiredPermissions)
                {
                    logMessage.AppendLine($"  permission {permission} is {status.StatusFor(permission)}");
                }
                _logger.LogTrace(logMessage.ToString());
            }

            if (status.Denied.Count > 0)
            {
                // request rationale
                foreach (var permission in status.Denied)
                {
                    // Only denied permissions for which the platform asks for a rationale put
                    // their text into the combined alert; the other denied permissions are still
                    // requested below.
                    if (permission.ShouldShowRationale())
                    {
                        rationales.Add(requiredPermissionsAndRationales[permission]);
                    }
                }

                if (rationales.Count > 0)
                {
                    // The dialog runs on the main thread and is awaited, so the system prompts
                    // below start only after this call completes.
                    await _mvxMainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                    {
                        await ShowRequestPermissionsRationaleAsync(rationaleIntroduction, rationales).ConfigureAwait(false);
                    }).ConfigureAwait(false);

                    showedDeniedRationales = true;
                }

                // any denied? request individually
                foreach (var permission in status.Denied)
                {
                    // Each denied permission is requested separately and awaited in turn, so
                    // prompts come one after another. The request result is not used, because the
                    // statuses are read again afterwards.
                    await _mvxMainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                    {
                        await permission.RequestAsync().ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }
            }

            // update and alert/open settings for disabled and restricted
            status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);
            // The statuses were re-read after the requests above, so Disabled, Restricted and
            // Denied here reflect the user's answers. Disabled permissions lead to the
            // open-settings offer, and a fresh read follows only if the user went along with it.
            if (status.Disabled.Count > 0)
            {
                rationales = requiredPermissionsAndRationales.ValuesForKeys(status.Disabled);

                var userActedInOpeningSettings = await TryEnableDisabledServicesAsync(status.Disabled, rationales).ConfigureAwait(false);
                if (userActedInOpeningSettings)
                {
                    status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);
                }
            }

            // Restricted permissions are not requested again; the user only gets an alert listing
            // their rationales.
            if (status.Restricted.Count > 0)
            {
                rationales = requiredPermissionsAndRationales.ValuesForKeys(status.Restricted);

                await _mvxMainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    await ShowRestrictedRequiredPermissionsAsync(rationales).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }

            // If permissions are still denied and no rationale alert was shown before the
            // requests, their rationales are shown now, so the user still learns why they are
            // needed.
            if (status.Denied.Count > 0 && !showedDeniedRationales)
            {
                foreach (var permission in status.Denied)
                {
                    rationales.Add(requiredPermissionsAndRationales[permission]);
                }

                await ShowRequestPermissionsRationaleAsync(rationaleIntroduction, rationales);
            }

            // The result uses the most recent status read, which is the post-settings read when
            // the user agreed to open settings.
            return status.AreAllGranted;
        }

        private IEnumerable<RequiresPermission> RelevantPermissionsInSet(PermissionSetItem permissions)
        {
            Introduction introductionAttribute;
            return RelevantPermissionsInSet(permissions, out introductionAttribute);
        }

        private IEnumerable<RequiresPermission> RelevantPermissionsInSet(PermissionSetItem permission, out Introduction introduction)
        {
            introduction = permission.Introduction;
            var requiresPermission = permission.RequiresPermission;

            // This is not an iterator method, so these checks and the out assignment run at the
            // call rather than when the sequence is enumerated.
            Guard.That<InvalidImplementationException>(introduction != null, $"PermissionSet {permission} lacks a {nameof(Introduction)} attribute");
            Guard.That<InvalidImplementationException>(requiresPermission != null, $"PermissionSet {permission} lacks a number of {nameof(RequiresPermission)} attributes");

            var currentPlatform = _deviceInfo.Platform;

            // Where is deferred: permissionSelector runs, and device info is resolved, each time
            // the returned sequence is enumerated.
            return requiresPermission.Where(permissionSelector);
        }

        private async Task<bool> TryEnableDisabledServicesAsync(IReadOnlyList<BasePermission> disabledPermissions, IList<string> rationales)
        {
            // Declining the confirmation returns false, which tells the caller not to re-read the
            // statuses.
            if (!await ConfirmOpenSettingsForDisabledPermissionsAsync(rationales).ConfigureAwait(false))
            {
                return false;
            }

            // we only check location and camera for now
            // if more rights are requested, we must consider opening multiple settings; but not certain how to check this

            var platformServicesAffected = new HashSet<PlatformServiceName>();
            var singlePlatformServiceAffected = true;

            // Any permission that is not a location permission clears
            // singlePlatformServiceAffected. The specific-service path below is therefore taken
            // only when every disabled permission is LocationAlways or LocationWhenInUse. A camera
            // permission adds Permissions but also clears the flag.
            foreach (var permission in disabledPermissions)
            {
                if (permission is LocationAlways ||
                    permission is LocationWhenInUse)
                {
                    platformServicesAffected.Add(PlatformServiceName.Location);
                }
                else
                {
                    singlePlatformServiceAffected = false;
                }

                if (permission is ICameraPermission)
                {
                    platformServicesAffected.Add(PlatformServiceName.Permissions);
                }
            }

            // Example: disabled {LocationWhenInUse, LocationAlways} gives one Location entry and a
            // true flag, so the platform's location service is asked to be enabled. Disabled
            // {LocationWhenInUse, a camera permission} clears the flag and opens the app's
            // settings page instead.
            if (singlePlatformServiceAffected && platformServicesAffected.Count == 1)
            {
                return await _platformSettings.RequestEnableServiceAsync(platformServicesAffected.First()).ConfigureAwait(false);
            }
            else
            {
                AppInfo.ShowSettingsUI();
                // Returns true because the user agreed to open settings, which prompts the caller
                // to re-read the statuses.
                return true;
            }
        }

        private Task<bool> ConfirmOpenSettingsForDisabledPermissionsAsync(IList<string> rationales)
        {
            // The message is the translated disabled-permission text, followed by one translated
            // rationale per line.
            var message = new StringBuilder().AppendLine(_translations.GetText("permission_alertdisabled_message"));

            foreach (var rationale in rationales)
            {
                message.AppendLine(_translations.GetText(rationale));
            }

            // RunContinuationsAsynchronously keeps the caller's continuation from running inline
            // on the main thread when SetResult is called from the dialog callback.
            var completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The dispatch is not awaited; the caller waits on the completion source instead. It
            // receives true when the open-settings button is chosen and false for the confirm
            // button.
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(async () =>
            {
                var actionPerformed = await _dialogs.ConfirmAsync(
                                     message.ToString(),
                                     _translations.GetText("permission_alertdisabled_title"),
                                     _translations.GetText("permission_alertdisabled_opensettings"),
                                     _translations.GetText("common_confirm")).ConfigureAwait(false);

                completionSource.SetResult(actionPerformed);
            });

            return completionSource.Task;
        }
        private Task ShowRequestPermissionsRationaleAsync(string rationaleIntroduction, IList<string> rationales)
        {
            // The introduction comes from the set's Introduction attribute and is itself a
            // translation key.
            return ShowAlertForListAsync(rationaleIntroduction, "permission_request_title", rationales);
        }

        private Task ShowRestrictedRequiredPermissionsAsync(IList<string> rationales)
        {
            return ShowAlertForListAsync("permission_alertrestricted_message", "permission_alertrestricted_title", rationales);
        }

        /// <summary>
        /// Every argument is a translation key. The introduction and each message become one
        /// translated line, the title is translated separately, and the alert's task is returned.
        /// </summary>
        private Task ShowAlertForListAsync(string introduction, string title, IEnumerable<string> messages)
        {
            var message = new StringBuilder().AppendLine(_translations.GetText(introduction));
            foreach (var rationale in messages)
            {
                message.AppendLine(_translations.GetText(rationale));
            }

            return _dialogs.AlertAsync(message.ToString(), _translations.GetText(title));
        }
    }
}
