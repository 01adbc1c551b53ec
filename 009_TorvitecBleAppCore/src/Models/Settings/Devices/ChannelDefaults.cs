/*
 * Immutable defaults for a channel: its category, whether it starts enabled, and whether it may be
 * used for notifications.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
	using Torvitec.App.Core.Models.DiagnosticModels;

	public struct ChannelDefaults
    {

        public ChannelDefaults(ChannelCategory category, bool isEnabled, bool availableForNotifications)
        {
			ChannelCategory = category;
			IsEnabled = isEnabled;
			AvailableForNotifications = availableForNotifications;
        }

		/// <summary>
		/// AvailableForNotifications defaults to true here, while default(ChannelDefaults) leaves
		/// both flags false.
		/// </summary>
		public ChannelDefaults(ChannelCategory category, bool isEnabled)
		{
			ChannelCategory = category;
			IsEnabled = isEnabled;
            AvailableForNotifications = true;
		}

		public ChannelCategory ChannelCategory { get; private set;}
        public bool IsEnabled { get; private set;}
        public bool AvailableForNotifications { get; private set;}
    }
}
