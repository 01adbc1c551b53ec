/*
 * Resolves a PermissionSet value to the concrete permissions it requires, checks their status and
 * guides the user through granting them. RelevantPermissionsInSet reads the
 * RequiresPermissionAttribute and IntroductionAttribute entries on the enum field named by the
 * value, then keeps the attributes whose platform and OS major version match the device. The
 * public EnsureHasPermissionsAsync turns these into a permission-to-rationale map and runs a loop.
 * The loop shows rationales, requests denied permissions, offers to open settings for disabled
 * ones and alerts about restricted ones, then reports whether all ended up granted. Dialogs and
 * requests are sent to the main thread through the MvvmCross dispatcher. PermissionsChanged fires
 * only when NotifyPermissionsChanged is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.Extensions.System;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.Core.Collections.Generic;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Localization;
using MvvmCross.Logging;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    /// <inheritdoc />
    public class PermissionsService : IPermissionsService, IPermissionsChangedNotifier
    {
        private readonly IPermissions _permissionRequester;
        private readonly IUserDialogs _dialogs;
        private readonly IMvxLanguageBinder _translations;
        private readonly IPlatformSettingsService _platformSettings;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IMvxLog _logger;
        private readonly IMvxMainThreadAsyncDispatcher _mvxMainThreadDispatcher;
        /// <summary>
        /// Decides whether an attribute applies on this device. With no OnlyOn list it always
        /// applies. With a list, the current platform must be in it and the OS major version must
        /// pass InRange against MinVersion and MaxVersion, which default to int.MinValue and
        /// int.MaxValue. The device info is resolved from the MvvmCross container on each call
        /// rather than taken from the injected field.
        /// </summary>
        private Func<RequiresPermissionAttribute, bool> permissionSelector = permissionAttribute =>
        {
            var deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfo>();
            if (permissionAttribute.OnlyOn != null && permissionAttribute.OnlyOn.Contains(deviceInfo.Platform))
            {
                return deviceInfo.VersionNumber.Major.InRange(permissionAttribute.MinVersion, permissionAttribute.MaxVersion);
            }
            else if (permissionAttribute.OnlyOn != null && !permissionAttribute.OnlyOn.Contains(deviceInfo.Platform))
            {
                return false;
            }

            return true;
        };

        public PermissionsService(IPermissions permissionRequester, IUserDialogs dialogs, IMvxLanguageBinder translations, IPlatformSettingsService platformSettings, IDeviceInfo deviceInfo, IMvxLogProvider logProvider, IMvxMainThreadAsyncDispatcher mvxMainThreadDispatcher)
        {
            Guard.NotNull(permissionRequester, nameof(permissionRequester));
            Guard.NotNull(dialogs, nameof(dialogs));
            Guard.NotNull(translations, nameof(translations));
            Guard.NotNull(platformSettings, nameof(platformSettings));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(logProvider, nameof(logProvider));
            Guard.NotNull(mvxMainThreadDispatcher, nameof(mvxMainThreadDispatcher));

            _permissionRequester = permissionRequester;
            _dialogs = dialogs;
            _translations = translations;
            _platformSettings = platformSettings;
            _deviceInfo = deviceInfo;
            _logger = logProvider.GetLogFor(this);
            _mvxMainThreadDispatcher = mvxMainThreadDispatcher;
        }

        /// <inheritdoc />
        public event EventHandler PermissionsChanged;

        /// <inheritdoc />
        public IEnumerable<BasePermission> PermissionsInSet(PermissionSet permissions)
        {
            // Lazy: the platform filter runs again each time the result is enumerated.
            return RelevantPermissionsInSet(permissions).Select(attr => attr.Permission);
        }

        /// <inheritdoc />
        public async Task<bool> EnsureHasPermissionsAsync(PermissionSet permissions)
        {
            Guard.NotNull(permissions, nameof(permissions));

            // Rationale strings become dictionary values keyed by permission; ToDictionary throws
            // if two attributes produce keys the dictionary treats as equal.
            var permissionList = RelevantPermissionsInSet(permissions, out var introduction).ToDictionary(attr => attr.Permission, attr => attr.Rationale);
            return await EnsureHasPermissionsAsync(introduction.RationaleIntroduction, permissionList);
        }

        /// <inheritdoc />
        public async Task<bool> IsPermissionGranted(PermissionSet permission)
        {
            Guard.NotNull(permission, nameof(permission));

            var requiredPermissions = RelevantPermissionsInSet(permission).Select(attr => attr.Permission);
            // A set with no applicable permissions yields an empty snapshot, whose AreAllGranted
            // is true.
            var status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);
            return status.AreAllGranted;
        }

        /// <inheritdoc />
        public void NotifyPermissionsChanged()
        {
            _logger.Trace("Informing about changed permissions");
            // Raised synchronously on the caller's thread; nothing in this class calls this method
            // on its own.
            PermissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private async Task<bool> EnsureHasPermissionsAsync(string rationaleIntroduction, IDictionary<BasePermission, string> requiredPermissionsAndRationales)
        {
            // A set with no applicable permissions on this device needs no dialogs and counts as
            // granted.
            if (requiredPermissionsAndRationales.Count == 0)
            {
                return true;
            }

            var requiredPermissions = requiredPermissionsAndRationales.Keys;

            var status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);

            // Records whether any rationale dialog appeared inside the loop, so the summary after
            // the loop is shown only when none was.
            bool showedDeniedRationales = false;

            IList<string> rationales = new List<string>();

            // The loop repeats only when the user agreed to open settings for disabled permissions
            // and that step reported success; every other path runs the body once.
            bool retry;
            do
            {
                retry = false;

                if (_logger.IsTraceEnabled())
                {
                    var sb = new StringBuilder().AppendLine("Current permission status:");
                    foreach (var permission in requiredPermissions)
                    {
                        sb.AppendLine($"  permission {permission} is {status.StatusFor(permission)}");
                    }
                    _logger.Trace(sb.ToString());
                }

                if (status.Denied.Count > 0)
                {
                    foreach (var permission in status.Denied)
                    {
                        // Only denied permissions for which the platform reports that a rationale
                        // should be shown contribute text to the first dialog.
                        if (permission.ShouldShowRationale())
                        {
                            rationales.Add(requiredPermissionsAndRationales[permission]);
                        }
                    }

                    if (rationales.Count > 0)
                    {
                        // Dialogs and permission requests are dispatched to the main thread
                        // because the surrounding awaits use ConfigureAwait(false) and may resume
                        // on a pool thread.
                        await _mvxMainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                        {
                            await ShowRequestPermissionsRationaleAsync(rationaleIntroduction, rationales).ConfigureAwait(false);
                        }).ConfigureAwait(false);
                        showedDeniedRationales = true;
                    }

                    // Requests are issued one at a time, each awaited before the next, so prompts
                    // never overlap; their results are ignored here and read back by the re-check
                    // that follows.
                    foreach (var permission in status.Denied)
                    {
                        await _mvxMainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                        {
                            await permission.RequestAsync().ConfigureAwait(false);
                        }).ConfigureAwait(false);
                    }
                }

                status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);

                if (status.Disabled.Count > 0)
                {
                    // Replaces rationales with the texts belonging to the disabled permissions,
                    // which feed the settings confirmation dialog.
                    rationales = requiredPermissionsAndRationales.ValuesForKeys(status.Disabled);
                    retry = await TryEnableDisabledServicesAsync(status.Disabled, rationales).ConfigureAwait(false);

                    if (retry)
                    {
                        status = await PermissionStatusCollection.ForPermissions(requiredPermissions).ConfigureAwait(false);
                        // Skips the restricted alert for this pass; retry is true, so the body
                        // runs again with the refreshed status.
                        continue;
                    }
                }

                // Restricted permissions are not requested; the user only gets an alert listing
                // their rationales.
                if (status.Restricted.Count > 0)
                {
                    rationales = requiredPermissionsAndRationales.ValuesForKeys(status.Restricted);
                    await _mvxMainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                    {
                        await ShowRestrictedRequiredPermissionsAsync(rationales).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }
            } while (retry);

            // Covers denials for which no rationale appeared in the loop, for example when
            // ShouldShowRationale was false for each. Their texts are appended to whatever
            // rationales currently holds and shown in a single alert.
            if (status.Denied.Count > 0 && !showedDeniedRationales)
            {
                foreach (var permission in status.Denied)
                {
                    rationales.Add(requiredPermissionsAndRationales[permission]);
                }
                await ShowRequestPermissionsRationaleAsync(rationaleIntroduction, rationales);
            }

            // Leftover disabled or restricted permissions make this false, just as denied ones do.
            return status.AreAllGranted;
        }

        private IEnumerable<RequiresPermissionAttribute> RelevantPermissionsInSet(PermissionSet permissions)
        {
            return RelevantPermissionsInSet(permissions, out var s);
        }

        private IEnumerable<RequiresPermissionAttribute> RelevantPermissionsInSet(PermissionSet permissions, out IntroductionAttribute introduction)
        {
            // Relies on the enum value's ToString naming exactly one field, whose attributes carry
            // the configuration.
            var fieldInfo = typeof(PermissionSet).GetField(permissions.ToString());
            introduction = fieldInfo.GetCustomAttribute<IntroductionAttribute>();
            var requiredPermissions = fieldInfo.GetCustomAttributes<RequiresPermissionAttribute>();

            // Missing configuration is treated as a programming error and reported as
            // InvalidImplementationException rather than as an empty result.
            Guard.That<InvalidImplementationException>(introduction != null, $"PermissionSet {permissions} lacks a {nameof(IntroductionAttribute)} attribute");
            Guard.That<InvalidImplementationException>(requiredPermissions != null, $"PermissionSet {permissions} lacks a number of {nameof(RequiresPermissionAttribute)} attributes");

            var deviceInfo = _deviceInfo.Platform;

            // Filtering is deferred, so platform and version are evaluated only when the caller
            // enumerates.
            return requiredPermissions.Where(permissionAttribute => permissionSelector(permissionAttribute));
        }

        private async Task<bool> TryEnableDisabledServicesAsync(IReadOnlyList<BasePermission> disabledPermissions, IList<string> rationales)
        {
            // If the user cancels the confirmation, nothing is opened and false stops the caller's
            // loop.
            if (!await ConfirmOpenSettingsForDisabledPermissionsAsync(rationales).ConfigureAwait(false))
            {
                return false;
            }

            var platformServices = new HashSet<PlatformServiceName>();
            bool allPlatformRelated = true;

            // Only the two location permissions map to a platform-wide service; any other disabled
            // permission forces the app settings route.
            foreach (BasePermission permission in disabledPermissions)
            {
                if (permission is LocationAlways || permission is LocationWhenInUse)
                {
                    platformServices.Add(PlatformServiceName.Location);
                }
                else
                {
                    allPlatformRelated = false;
                }
            }

            // Example: LocationAlways and LocationWhenInUse both disabled give one Location entry,
            // so the system location service is requested. Adding a disabled Camera clears
            // allPlatformRelated, and the app settings open instead.
            if (allPlatformRelated && platformServices.Count == 1)
            {
                return await _platformSettings.RequestEnableServiceAsync(platformServices.First()).ConfigureAwait(false);
            }
            else
            {
                // The boolean from OpenAppSettings becomes the retry flag, so a true result makes
                // the caller check statuses again.
                return _permissionRequester.OpenAppSettings();
            }
        }

        private Task<bool> ConfirmOpenSettingsForDisabledPermissionsAsync(IList<string> rationales)
        {
            // Introduction and button texts come from the Strings resource, while each rationale
            // is a key translated through the language binder.
            var message = new StringBuilder().AppendLine(Strings.PermissionAlertdisabledMessage);
            foreach (var rationale in rationales)
            {
                message.AppendLine(_translations.GetText(rationale));
            }

            // The affirmative button opens settings and the cancel button carries the
            // CommonConfirm label; ConfirmAsync resolves true only for the affirmative one.
            return _dialogs.ConfirmAsync(
                message.ToString(),
                Strings.PermissionAlertdisabledTitle,
                Strings.PermissionAlertdisabledOpensettings,
                Strings.CommonConfirm);
        }

        private Task ShowRequestPermissionsRationaleAsync(string rationaleIntroduction, IList<string> rationales)
        {
            return ShowAlertForListAsync(rationaleIntroduction, "permission_request_title", rationales);
        }

        private Task ShowRestrictedRequiredPermissionsAsync(IList<string> rationales)
        {
            return ShowAlertForListAsync("permission_alertrestricted_message", "permission_alertrestricted_title", rationales);
        }

        private Task ShowAlertForListAsync(string introduction, string title, IEnumerable<string> messages)
        {
            // Introduction, title and each message are all resource keys, resolved through the
            // language binder before display.
            var message = new StringBuilder().AppendLine(_translations.GetText(introduction));
            foreach (var rationale in messages)
            {
                message.AppendLine(_translations.GetText(rationale));
            }

            return _dialogs.AlertAsync(message.ToString(), _translations.GetText(title));
        }
    }
}
