using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.Core;
using Torvitec.Core.Collections.Generic;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;
using MvvmCross.Localization;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.Permissions
{
    /// <summary>
    /// Each permission set is an enum field, and its attributes declare the permissions it needs,
    /// their rationales and an introduction text.
    /// </summary>
    public class PermissionsService : IPermissionsService, IPermissionsChangedNotifier
    {
        private readonly IPermissions _permissionRequester;
        private readonly IUserDialogs _dialogs;
        private readonly IMvxLanguageBinder _translations;
        private readonly IPlatformSettingsService _platformSettings;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IMvxLog _logger;

        public PermissionsService(
            IPermissions permissionRequester,
            IUserDialogs dialogs,
            IMvxLanguageBinder translations,
            IPlatformSettingsService platformSettings,
            IDeviceInfo deviceInfo,
            IMvxLogProvider logProvider)
        {
            Guard.NotNull(permissionRequester, nameof(permissionRequester));
            Guard.NotNull(dialogs, nameof(dialogs));
            Guard.NotNull(translations, nameof(translations));
            Guard.NotNull(platformSettings, nameof(platformSettings));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(logProvider, nameof(logProvider));

            _permissionRequester = permissionRequester;
            _dialogs = dialogs;
            _translations = translations;
            _platformSettings = platformSettings;
            _deviceInfo = deviceInfo;
            _logger = logProvider.GetLogFor(this);
        }

        public event EventHandler PermissionsChanged;

        public IEnumerable<Permission> PermissionsInSet(PermissionSet permissions)
        {
            return RelevantPermissionsInSet(permissions)
                .Select(attr => attr.Permission);
        }

        /// <exception cref="Torvitec.App.Core.Exceptions.CommonException">
        ///     <paramref name="permissions"/> does not have the right attributes.
        /// </exception>
        public Task<bool> EnsureHasPermissionsAsync(PermissionSet permissions)
        {
            Guard.NotNull(permissions, nameof(permissions));

            // Throws when the field lacks an IntroductionAttribute.
            var permissionAttributes = RelevantPermissionsInSet(permissions, out var introduction);

            // ToDictionary throws if two attributes that apply on this platform name the same
            // permission.
            var permissionAndRationales = permissionAttributes.ToDictionary(
                keySelector: attr => attr.Permission,
                elementSelector: attr => attr.Rationale);

            return EnsureHasPermissionsAsync(introduction.RationaleIntroduction, permissionAndRationales);
        }

        public async Task<bool> IsPermissionGranted(PermissionSet permission)
        {
            Guard.NotNull(permission, nameof(permission));

            var requiredPermissions = RelevantPermissionsInSet(permission)
                .Select(attr => attr.Permission);
            var status = await PermissionStatusCollection.ForPermissions(requiredPermissions, _permissionRequester)
                .ConfigureAwait(false);

            // An empty set is reported as granted, as EnsureHasPermissionsAsync does.
            return status.AreAllGranted;
        }

        public void NotifyPermissionsChanged()
        {
            _logger.Trace("Informing about changed permissions");

            PermissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Checks the current permission status of the required <paramref name="requiredPermissionsAndRationales"/>.
        ///     If any <paramref name="requiredPermissionsAndRationales"/> were not granted,
        ///     they are requested, showing their rationales first where the platform suggests so.
        ///     
        ///     If any of the required permissions were not granted after this,
        ///     the user is finally informed that the app cannot perform a certain action due to the ungranted permissions.
        ///     
        ///     If any of permissions that were not granted were instead disabled (as opposed to denied),
        ///     we ask the user to enable these permission in their global settings
        ///     and try to steer them to the right settings menu.
        ///     (On some platforms, we can do better here, i.e. direct the user to the right settings menu.)
        /// </summary>
        private async Task<bool> EnsureHasPermissionsAsync(
            string rationaleIntroduction,
            IDictionary<Permission, string> requiredPermissionsAndRationales)
        {
            // Implementation note: We use the method named above instead of Plugin.Permissions' own EnsurePermissionAsync() method because
            // we want to explain things like why a restricted permission cannot be granted.
            // That is impossible with EnsurePermissionAsync(), because it will only return false if the permission is restricted
            // but will not provide information on the "why" of that restriction.

            if (requiredPermissionsAndRationales.Count == 0)
            {
                // A set with no permissions that apply on this platform counts as satisfied
                // without checking or asking anything.
                return true;
            }

            var requiredPermissions = requiredPermissionsAndRationales.Keys;
            var status = await PermissionStatusCollection.ForPermissions(requiredPermissions, _permissionRequester)
                .ConfigureAwait(false);

            // This tracks whether the denied rationales were already shown, so the closing alert
            // after the loop does not repeat them.
            bool showedDeniedRationales = false;
            IList<string> rationales = new List<string>();

            bool retry;
            do
            {
                retry = false;

                if (_logger.IsTraceEnabled())
                {
                    var logMessage = new StringBuilder()
                        .AppendLine("Current permission status:");
                    foreach (var permission in requiredPermissions)
                    {
                        logMessage.AppendLine($"  permission {permission} is {status.StatusFor(permission)}");
                    }

                    _logger.Trace(logMessage.ToString());
                }

                if (status.Denied.Count > 0)
                {
                    foreach (var permission in status.Denied)
                    {
                        // Rationales are collected only where the platform recommends showing
                        // them; the request below still covers every denied permission.
                        if (await _permissionRequester.ShouldShowRequestPermissionRationaleAsync(permission)
                            .ConfigureAwait(false))
                        {
                            rationales.Add(requiredPermissionsAndRationales[permission]);
                        }
                    }

                    if (rationales.Count > 0)
                    {
                        await ShowRequestPermissionsRationaleAsync(rationaleIntroduction, rationales)
                            .ConfigureAwait(false);
                        showedDeniedRationales = true;
                    }

                    // The result is not used, because the status is read again right after.
                    await _permissionRequester.RequestPermissionsAsync(status.Denied.ToArray())
                        .ConfigureAwait(false);
                }

                // Update status
                status = await PermissionStatusCollection.ForPermissions(requiredPermissions, _permissionRequester)
                    .ConfigureAwait(false);

                if (status.Disabled.Count > 0)
                {
                    // This replaces the list of denied rationales, so the later alert for denied
                    // permissions starts from these texts.
                    rationales = requiredPermissionsAndRationales.ValuesForKeys(status.Disabled);
                    retry = await TryEnableDisabledServicesAsync(status.Disabled, rationales)
                        .ConfigureAwait(false);

                    if (retry)
                    {
                        // Update status
                        status = await PermissionStatusCollection
                            .ForPermissions(requiredPermissions, _permissionRequester)
                            .ConfigureAwait(false);
                        // After the user was sent to settings, the loop runs again with the fresh
                        // status, so denied permissions are requested again.
                        continue;
                    }
                }

                // Restricted permissions cannot be requested, so the user is only told about them.
                if (status.Restricted.Count > 0)
                {
                    rationales = requiredPermissionsAndRationales.ValuesForKeys(status.Restricted);
                    await ShowRestrictedRequiredPermissionsAsync(rationales).ConfigureAwait(false);
                }
            } while (retry);

            // If we never showed rationales for the denied permissions, we now have to.
            if (status.Denied.Count > 0 && !showedDeniedRationales)
            {
                // ReSharper disable once ForCanBeConvertedToForeach -- debugging simpler
                for (var i = 0; i < status.Denied.Count; i++)
                {
                    rationales.Add(requiredPermissionsAndRationales[status.Denied[i]]);
                }

                await ShowRequestPermissionsRationaleAsync(rationaleIntroduction, rationales)
                    .ConfigureAwait(false);
            }

            return status.AreAllGranted;
        }

        /// <exception cref="Torvitec.App.Core.Exceptions.CommonException">
        ///     <paramref name="permissions"/> does not have the right attributes.
        /// </exception>
        private IEnumerable<RequiresPermissionAttribute> RelevantPermissionsInSet(PermissionSet permissions)
        {
            // The introduction attribute is still required here, even though it is thrown away.
            return RelevantPermissionsInSet(permissions, out _);
        }

        /// <exception cref="Torvitec.App.Core.Exceptions.CommonException">
        ///     <paramref name="permissions"/> does not have the right attributes.
        /// </exception>
        private IEnumerable<RequiresPermissionAttribute> RelevantPermissionsInSet(PermissionSet permissions, out IntroductionAttribute introduction)
        {
            // This relies on the enum value's name matching a declared field, so a combined or
            // undefined value yields no field.
            var fieldInfo = typeof(PermissionSet).GetField(permissions.ToString());

            introduction = fieldInfo.GetCustomAttribute<IntroductionAttribute>();
            var requiredPermissionAttributes = fieldInfo.GetCustomAttributes<RequiresPermissionAttribute>();

            Guard.That<InvalidImplementationException>(
                introduction != null,
                $"PermissionSet {permissions} lacks a {nameof(IntroductionAttribute)} attribute");
            // GetCustomAttributes returns an empty sequence rather than null, so this check does
            // not catch a field without RequiresPermission attributes.
            Guard.That<InvalidImplementationException>(
                requiredPermissionAttributes != null,
                $"PermissionSet {permissions} lacks a number of {nameof(RequiresPermissionAttribute)} attributes");

            var currentPlatform = _deviceInfo.Platform;
            // An attribute applies when it has no platform list or when its list contains the
            // current platform.
            return requiredPermissionAttributes.Where(attr => attr.OnlyOn == null || attr.OnlyOn.Contains(currentPlatform));
        }

        /// <returns>Whether the user has been presented with settings to enable the <paramref name="disabledPermissions"/> permission services.</returns>
        private async Task<bool> TryEnableDisabledServicesAsync(
            IReadOnlyList<Permission> disabledPermissions,
            IList<string> rationales)
        {
            // When the user chooses the cancel button, labelled with the plain OK text, nothing is
            // opened and the caller does not retry.
            bool success = await ConfirmOpenSettingsForDisabledPermissionsAsync(rationales).ConfigureAwait(false);
            if (!success)
            {
                return false;
            }

            var platformServices = new HashSet<PlatformServiceName>();

            bool allPermissionsHaveSingleServices = true;

            for (var i = 0; i < disabledPermissions.Count; i++)
            {
                var p = disabledPermissions[i];

                // Only the location permissions map to a platform service, and any other
                // permission falls back to the general app settings.
                if (p == Permission.Location ||
                    p == Permission.LocationAlways ||
                    p == Permission.LocationWhenInUse)
                {
                    platformServices.Add(PlatformServiceName.Location);
                }
                else
                {
                    allPermissionsHaveSingleServices = false;
                    break;
                }
            }

            // A service prompt is used only when every disabled permission is a location
            // permission, since they all map to one service.
            if (allPermissionsHaveSingleServices && platformServices.Count == 1)
            {
                bool serviceEnabled = await _platformSettings.RequestEnableServiceAsync(platformServices.First())
                    .ConfigureAwait(false);
                return serviceEnabled;
            }
            else
            {
                // The return value reports whether the settings page opened, not whether the user
                // enabled anything.
                var settingsOpen = _permissionRequester.OpenAppSettings();
                return settingsOpen;
            }
        }
        
        private Task<bool> ConfirmOpenSettingsForDisabledPermissionsAsync(IList<string> rationales)
        {
            var alertMessage = new StringBuilder()
                .AppendLine(Localization.Strings.PermissionAlertdisabledMessage);
            foreach (var permission in rationales)
            {
                // Each rationale is treated as a translation key.
                alertMessage.AppendLine(_translations.GetText(permission));
            }

            return _dialogs.ConfirmAsync(
                message: alertMessage.ToString(),
                title: Localization.Strings.PermissionAlertdisabledTitle,
                okText: Localization.Strings.PermissionAlertdisabledOpensettings,
                cancelText: Localization.Strings.CommonOk
            );
        }

        private Task ShowRequestPermissionsRationaleAsync(
            string rationaleIntroduction,
            IList<string> rationales)
        {
            // The introduction and the title are both translation keys.
            return ShowAlertForListAsync(rationaleIntroduction, "permission_request_title", rationales);
        }

        private Task ShowRestrictedRequiredPermissionsAsync(IList<string> rationales)
        {
            return ShowAlertForListAsync("permission_alertrestricted_message", "permission_alertrestricted_title",
                rationales);
        }

        private Task ShowAlertForListAsync(
            string introduction, string title, IEnumerable<string> messages)
        {
            var message = new StringBuilder()
                .AppendLine(_translations.GetText(introduction));

            // ReSharper disable once LoopCanBeConvertedToQuery -- easier debugging outside of Linq
            foreach (var rationale in messages)
            {
                message.AppendLine(_translations.GetText(rationale));
            }

            return _dialogs.AlertAsync(message.ToString(), _translations.GetText(title));
        }
    }
}
