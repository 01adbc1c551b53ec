/*
 * Holds the names of the preference file and the key prefixes used for widget settings.
 * AppWidgetHelper appends the widget id to the file name and to every key prefix, so each widget
 * gets its own file and its own keys. The class is abstract and holds only static fields.
 */
namespace Torvitec.BleApp.Android.Widget
{
    public abstract class AppWidgetSharedPreferencesKeys
    {
        public static string PrefsPrefixFileName = "SHARED_WIDGET_PREFERENCES";

        public static string PrefsPrefixDeviceNameString = "DEVICE_NAME";
        public static string PrefsPrefixDeviceIdString = "DEVICE_ID";
        public static string PrefsPrefixIntentActionString = "INTENT_ACTION";
        public static string PrefsPrefixIconResourceInt = "ICON_RESOURCE";
        public static string PrefsPrefixChannelNameString = "CHANNEL_NAME";
        public static string PrefsPrefixChannelActionInt = "CHANNEL_ACTION";
        public static string PrefsPrefixWidgetLayoutInt = "WIDGET_LAYOUT";
        public static string PrefsPrefixWidgetId = "WIDGET_ID";
        public static string PrefsPrefixHasDataBool = "HAS_DATA";

        public static string PrefsFromWidgetFileName = "SHARED_FROM_WIDGET";
        public static string PrefsFromWidgetValue = "FROM_WIDGET";
    }
}
