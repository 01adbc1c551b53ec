// Stand-in for Plugin.Settings (CrossSettings): as on a phone, the values are kept in the app's
// default preferences (the Android host's, so they stay across starts).
using Android.App;
using Android.Content;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation : ISettings
    {
        private static ISharedPreferences Preferences =>
            Application.Context.GetSharedPreferences(Application.Context.PackageName + "_preferences", FileCreationMode.Private);

        public string GetValueOrDefault(string key, string defaultValue) => Preferences.GetString(key, defaultValue);

        public bool AddOrUpdateValue(string key, string value) => Preferences.Edit().PutString(key, value).Commit();
    }
}
