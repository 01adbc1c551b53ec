namespace Torvitec.BleApp.Core.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Torvitec.BleApp.Core.Models;

    /// <summary>
    /// App-wide settings read by services and view models. The interface extends
    /// INotifyPropertyChanged, so consumers can follow changes made through the setters instead of
    /// caching values at start-up. Implementations must raise PropertyChanged for each settable
    /// member, or bound views keep old values. Get-only members can only be supplied by the
    /// implementation and cannot be changed through this interface. IsTradeFairVersion is marked
    /// obsolete, so any new use of it produces a compiler warning.
    /// </summary>
    public interface IApplicationConfiguration : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value that defines whether subscription service requests are simulated.
        /// </summary>
        bool SimulateInAppBilling { get; set; }

        /// <summary>
        /// Gets or sets a value that defines whether platform specific plug-ins should be
        /// registered during start-up.
        /// </summary>
        bool RegisterPlatformPlugins { get; set; }

        /// <summary>
        /// Gets or sets a value indication if the device is used on a trade fair shown.
        /// This flag indicates that only one instance can be shown the show.
        /// </summary>
        [Obsolete("Use EnableCloseRangeNotifications instead")]
        bool IsTradeFairVersion { get; set; }

        /// <summary>
        /// Gets or sets the base address for links shared within app
        /// and as linkToSupport base (<see cref="WellknownAppLinkKind"/>).
        /// </summary>
        Uri AppLinkBaseUri { get; set; }

        /// <summary>
        /// Gets the collection of <see cref="PurchasableProductInfo"/>s.
        /// </summary>
        IReadOnlyList<PurchasableProductInfo> InAppBillingProducts { get; }

        /// <summary>
        /// Gets or sets the API endpoint used by HttpRestApiService.
        /// </summary>
        Uri BackendApiBaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the delay when a background backup service is started.
        /// </summary>
        TimeSpan BackgroundBackupDelay { get; set; }

        /// <summary>
        /// Gets or sets the name of the client.
        /// </summary>
        string ClientName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the time of a connected device should be corrected.
        /// </summary>
        bool CorrectDeviceTimeWhenRequested { get; set; }

        /// <summary>
        /// Gets or sets the maximum count of time correction attempts.
        /// </summary>
        ushort MaxDeviceTimeCorrectionAttempts { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether notifications are enabled.
        /// </summary>
        bool EnableNotifications { get; set; }

        /// <summary>
        /// Gets the counter of executions of the <see cref="ShowExtendedRatingPopup"/> command.
        /// </summary>
        int ShowRatingExecutionCounter { get; }

        /// <summary>
        /// Gets a value indicating whether the app is checking for new version.
        /// </summary>
        bool InAppVerificationActive { get; }

        /// <summary>
        /// Gets the key of the Api for dashboard API.
        /// </summary>
        string DashboardApiKey { get; }

        /// <summary>
        /// Gets the endpoint of the Api for dashboard API.
        /// </summary>
        string DashboardApiEndpoint { get; }

        /// <summary>
        /// Gets the endpoint of the Api for InAppMessage API.
        /// </summary>
        string InAppMessageApiEndpoint { get; }

        /// <summary>
        /// Gets the Firebase triggered Topic string.
        /// </summary>
        string FirebaseTopic { get; }

        /// <summary>
        /// The BLE signal strength (dBm) from which an appliance counts as close for a close range notification.
        /// </summary>
        sbyte CloseRangeNotificationBleSignalStrengthThreshold { get; }
    }
}
