/*
 * Stores the service password hash in the plugin's key-value settings under a fixed key and
 * returns ServicePasswordHashDefault while nothing has been stored. The ISettings instance is the
 * one PluginSetup registers from CrossSettings.Current.
 */
namespace Torvitec.BlueControl.Core.Settings
{
    using Torvitec.Core;
    using Plugin.Settings.Abstractions;

    public class SettingsService : ISettingsService
    {
        private const string PasswordHashKey = "password_hash";
        private const string ServicePasswordHashDefault = "";

        private readonly ISettings _settings;

        public SettingsService(ISettings settings)
        {
            Guard.NotNull(settings, nameof(settings));

            _settings = settings;
        }

        public string ServicePasswordHash
        {
            get
            {
                return _settings.GetValueOrDefault(PasswordHashKey, ServicePasswordHashDefault);
            }

            set
            {
                _settings.AddOrUpdateValue(PasswordHashKey, value);
            }
        }
    }
}
