namespace Torvitec.BleApp.Core.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Local notifications for this app. CreateNotificationForMessage defaults to
    /// NotificationKind.Error and to the app name as title, so pass the kind explicitly for
    /// messages that are not errors. CanChangeNotificationSettingsInApp reports whether the OS
    /// allows changing settings in the app.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Returns wether notifications for this app are enabled or not.
        /// </summary>
        Task<bool> AreNotificationsEnabled();

        /// <summary>
        /// Requests authorization to use local notifications.
        /// </summary>
        Task<bool> RequestAuthorization();

        /// <summary>
        /// Shows a local notification.
        /// </summary>
        /// <param name="message">Message of the notification.</param>
        /// <param name="title">(optional) If not null will be used instead of appname as title of the notification.</param>
        /// <param name="kind">(optional) Defines the notification kind.</param>
        Task CreateNotificationForMessage(string message, string title = null, NotificationKind kind = NotificationKind.Error);

        /// <summary>
        /// Returns wether the device OS can change some settings in app or not.
        /// </summary>
        bool CanChangeNotificationSettingsInApp { get; }

        /// <summary>
        /// Opens the notification settings of the app on the device.
        /// </summary>
        bool OpenNotificationSettings();

        /// <summary>
        /// Close all notifications bound to this app.
        /// </summary>
        Task CloseAllNotifications();
    }
}
