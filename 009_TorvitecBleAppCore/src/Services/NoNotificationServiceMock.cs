using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
	/// <summary>
	/// Mocked implementation of the <see cref="INotificationService"/>.
	/// Does not show any notification. This is used when the user deactivates notifications within the app.
	/// </summary>
	public class NoNotificationServiceMock : Torvitec.BleApp.Core.Services.INotificationService
    {
		/// <summary>
		/// Returns false.
		/// </summary>
		public Task<bool> AreNotificationsEnabled()
		{
			// Callers can await this like the real service and will always read notifications as
			// off, even though CanChangeNotificationSettingsInApp reports true.
			return Task.FromResult(false);
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public bool CanChangeNotificationSettingsInApp => true;

		/// <summary>
		/// Does nothing, as no notifications are shown.
		/// </summary>
		public Task CloseAllNotifications()
		{
			// Do nothing
			return Task.CompletedTask;
		}

		/// <summary>
		/// Does not show any notification.
		/// </summary>
		/// <param name="message">The message of the notification</param>
		/// <param name="title">The title of the notification</param>
		/// <param name="kind">The notification kind</param>
		public Task CreateNotificationForMessage(string message, string title = null, NotificationKind kind = NotificationKind.Error)
		{
			// Do nothing
			return Task.CompletedTask;
		}
		
		/// <summary>
		/// Always returns false.
		/// </summary>
		public Task<bool> RequestAuthorization()
		{
			// Do nothing
			return Task.FromResult(false);
		}

        /// <summary>
        /// Does not open any settings.
        /// </summary>
        /// <returns>Always false</returns>
        public bool OpenNotificationSettings()
        {
            // Do nothing
            return false;
        }
    }
}
