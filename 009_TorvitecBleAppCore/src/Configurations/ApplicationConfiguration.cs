/*
 * Holds the app's settings as properties that raise PropertyChanged through one shared Set helper,
 * which skips the event when the value doesn't change. Server addresses are built at construction
 * from an environment variable or a built-in default. They are the backend URL and the app link
 * base under it; the dashboard and in-app message endpoints read the backend URL on each access.
 * Other values are fixed defaults, some settable and some read-only. The API keys come from
 * environment variables, with an empty string when a variable is unset.
 */
namespace Torvitec.BleApp.Core.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using Torvitec.BleApp.Core.Models;

    /// <summary>
    /// Settings of the app. Every address of a server comes from the setting (environment
    /// variable) <see cref="BackendUrlSetting"/>, by default the backend on this machine.
    /// </summary>
    public class ApplicationConfiguration : IApplicationConfiguration
    {
        public const string BackendUrlSetting = "BLEAPP_BACKEND_URL";
        public const string DefaultBackendUrl = "http://127.0.0.1:5080/";

        /// <summary>
        /// App Center app secret; none, so crash reporting stays off.
        /// </summary>
        public static string AppCenterIdentifier => Environment.GetEnvironmentVariable("BLEAPP_APPCENTER_ID") ?? string.Empty;

        private bool _simulateInAppBilling;
        private bool _registerPlatformPlugins = true;
        private bool _isTradeFairVersion;
        private Uri _appLinkBaseUri;
        private Uri _backendApiBaseUrl;
        private TimeSpan _backgroundBackupDelay = TimeSpan.FromSeconds(30);
        private string _clientName = "telnotra";
        private bool _correctDeviceTimeWhenRequested = true;
        private ushort _maxDeviceTimeCorrectionAttempts = 3;
        private bool _enableNotifications = true;

        public ApplicationConfiguration()
        {
            // The setting must hold an absolute URI, or the Uri constructor throws and no
            // configuration is built.
            _backendApiBaseUrl = new Uri(Environment.GetEnvironmentVariable(BackendUrlSetting) ?? DefaultBackendUrl);
            // Resolved relative to the base, so a base path ending in /api/ gives /api/applink/,
            // while one ending in /api gives /applink/. The value is derived only here, so a later
            // change of BackendApiBaseUrl doesn't move it.
            _appLinkBaseUri = new Uri(_backendApiBaseUrl, "applink/");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool SimulateInAppBilling { get => _simulateInAppBilling; set => Set(ref _simulateInAppBilling, value); }

        public bool RegisterPlatformPlugins { get => _registerPlatformPlugins; set => Set(ref _registerPlatformPlugins, value); }

        [Obsolete("Use EnableCloseRangeNotifications instead")]
        public bool IsTradeFairVersion { get => _isTradeFairVersion; set => Set(ref _isTradeFairVersion, value); }

        public Uri AppLinkBaseUri { get => _appLinkBaseUri; set => Set(ref _appLinkBaseUri, value); }

        /// <summary>
        /// Key contingents for sale: the product id and the number of keys it adds.
        /// </summary>
        public IReadOnlyList<PurchasableProductInfo> InAppBillingProducts { get; } = new[]
        {
            new PurchasableProductInfo("keycontingent_5", 5, "5 keys", "Share 5 more keys", "4.99"),
            new PurchasableProductInfo("keycontingent_10", 10, "10 keys", "Share 10 more keys", "8.99"),
        };

        /// <summary>
        /// A change here moves both endpoints below, which read it on each access, but not
        /// AppLinkBaseUri.
        /// </summary>
        public Uri BackendApiBaseUrl { get => _backendApiBaseUrl; set => Set(ref _backendApiBaseUrl, value); }

        public TimeSpan BackgroundBackupDelay { get => _backgroundBackupDelay; set => Set(ref _backgroundBackupDelay, value); }

        public string ClientName { get => _clientName; set => Set(ref _clientName, value); }

        public bool CorrectDeviceTimeWhenRequested { get => _correctDeviceTimeWhenRequested; set => Set(ref _correctDeviceTimeWhenRequested, value); }

        public ushort MaxDeviceTimeCorrectionAttempts { get => _maxDeviceTimeCorrectionAttempts; set => Set(ref _maxDeviceTimeCorrectionAttempts, value); }

        public bool EnableNotifications { get => _enableNotifications; set => Set(ref _enableNotifications, value); }

        public int ShowRatingExecutionCounter { get; } = 5;

        public sbyte CloseRangeNotificationBleSignalStrengthThreshold { get; } = -60;

        public bool InAppVerificationActive => true;

        public string DashboardApiKey => Environment.GetEnvironmentVariable("BLEAPP_DASHBOARD_KEY") ?? string.Empty;

        /// <summary>
        /// AbsoluteUri is the full text of the URI, so both endpoints equal the backend base.
        /// </summary>
        public string DashboardApiEndpoint => BackendApiBaseUrl.AbsoluteUri;

        public string InAppMessageApiEndpoint => BackendApiBaseUrl.AbsoluteUri;

        public string FirebaseTopic => "telnotra";

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, compared by the type's default comparer, are neither stored nor
            // reported; for Uri this compares addresses, not references.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            // The name comes from CallerMemberName, so each setter reports its own property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
