/*
 * Keeps per-widget settings in Android shared preferences and uses them to rebind or blank
 * home-screen widgets when a device's channels change or devices go away. Each value lives in a
 * private preferences file named after the widget id, under a key that also carries the id, so
 * widgets never share entries. The bulk methods gather the ids of every widget provider in the
 * package and pick the widgets whose stored device id matches. They rewrite those widgets' stored
 * values and then redraw by calling BaseAppWidget.OnUpdate directly. Writes use Commit, which
 * completes before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Icu.Text;
using Android.OS;
using Android.Service.Media;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using MvvmCross.Binding.Combiners;

namespace Torvitec.BleApp.Android.Widget
{
	public class AppWidgetHelper
    {
        public  static string WidgetClickIntentAction = "ChannelClick";

        public AppWidgetHelper()
        {

        }

        public static void SaveStringInSharedPrefs(Context context, int appWidgetId, string key, string value)
        {

            // Both the file name and the key get the id appended. For widget 17 and key DEVICE_ID,
            // the value goes to file SHARED_WIDGET_PREFERENCES17 under key DEVICE_ID17. The Load
            // methods build the same two names, so a save and a load must pass the same id and
            // key.
            ISharedPreferences newPrefs = context.GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString(), FileCreationMode.Private);
            ISharedPreferencesEditor newPrefsEditor = newPrefs.Edit();

            newPrefsEditor.PutString(key+appWidgetId.ToString(), value);

            // Commit writes synchronously, but its boolean result is dropped here; only
            // SaveBoolInSharedPrefs returns it.
            newPrefsEditor.Commit();
        }

        public static string LoadStringFromSharedPrefs(Context context, int appWidgetId, string key)
        {
            ISharedPreferences newPrefs = context.GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString(), FileCreationMode.Private);
            // A missing key yields an empty string, which never equals a Guid's text, so widgets
            // without a stored device id never match in the device lookups below.
            return newPrefs.GetString(key + appWidgetId.ToString(), String.Empty);
        }
        public static void SaveIntInSharedPrefs(Context context, int appWidgetId, string key, int value)
        {

            ISharedPreferences newPrefs = context.GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString(), FileCreationMode.Private);
            ISharedPreferencesEditor newPrefsEditor = newPrefs.Edit();

            newPrefsEditor.PutInt(key+appWidgetId.ToString(), value);

            newPrefsEditor.Commit();
        }

        public static bool SaveBoolInSharedPrefs(Context context, int appWidgetId, string key, bool value)
        {

            ISharedPreferences newPrefs = context.GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString(), FileCreationMode.Private);
            ISharedPreferencesEditor newPrefsEditor = newPrefs.Edit();

            newPrefsEditor.PutBoolean(key + appWidgetId.ToString(), value);

            // Returns Commit's result, which the bulk methods use to decide whether a widget
            // counts as changed.
            return newPrefsEditor.Commit();
        }

        public static int LoadIntFromSharedPrefs(Context context, int appWidgetId, string key)
        {
            ISharedPreferences newPrefs = context.GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString(), FileCreationMode.Private);
            // Returns -1 when the key was never written; the channel lookup compares this value as
            // is, so an unset widget matches only an action whose int value is -1.
            return newPrefs.GetInt(key + appWidgetId.ToString(), -1);
        }

        public static bool LoadBoolFromSharedPrefs(Context context, int appWidgetId, string key)
        {
            ISharedPreferences newPrefs = context.GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString(), FileCreationMode.Private);
            // Returns false when the key was never written, so a widget with nothing stored reads
            // as having no data.
            return newPrefs.GetBoolean(key + appWidgetId.ToString(), false);
        }

        //delete the sharedpref file associated with the widget
        public static bool DeleteSharedPrefsFile(Context context, int appWidgetId)
        {
            // Removes the whole per-widget file in one call, together with every key written for
            // that id, and returns whether the deletion succeeded.
            return context.DeleteSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsPrefixFileName + appWidgetId.ToString());
        }

        //updates every widget  of the package , if a widget stil has data, this data will be deleted -> the widget gets disabled 
        public static void DisableAllWidgets(Context context)
        {
            try
            {
                var manager = AppWidgetManager.GetInstance(context);
                // Only providers of this package are listed; their ids are merged into one list,
                // so widgets of every size are handled together.
                var widgetProviders = manager.GetInstalledProvidersForPackage(context.PackageName, null);

                List<int> allWidgetIds = new List<int>();
                List<int> idsToDisable = new List<int>();

                foreach (var item in widgetProviders)
                {
                    allWidgetIds.AddRange(manager.GetAppWidgetIds(item.Provider));
                }

                foreach (int id in allWidgetIds)
                {
                    // Marks every widget as having no data; only widgets whose write committed
                    // count toward the redraw decision.
                    if (AppWidgetHelper.SaveBoolInSharedPrefs(context, id, AppWidgetSharedPreferencesKeys.PrefsPrefixHasDataBool, false))
                    {
                        idsToDisable.Add(id);
                    }
                }

                if (idsToDisable.Count > 0)
                {
                    // Once at least one write succeeded, all collected ids are redrawn, not only
                    // the ones in idsToDisable.
                    AppWidgetHelper.UpdateWidgetsByIds(context, manager, allWidgetIds.ToArray());
                }
            }

            catch (Exception ex)
            {
            }
        }

        //creates an PendingIntent to broadcast an intent which activates a specific action when triggered
        public static PendingIntent GetPendingSelfIntent(Context context, string action, int widgetId, Type receiverClassType)
        {
            // The intent is explicit: it targets receiverClassType and carries the widget id in
            // the standard app widget id extra.
            Intent intent = new Intent(context, receiverClassType);
            intent.SetAction(action);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
            // The widget id doubles as the request code. Android treats PendingIntents with equal
            // request codes and equal intents as the same one, and extras don't count toward that
            // equality. Distinct codes therefore keep each widget's own id in its intent.
            // Immutable stops senders from filling in the intent.
            return PendingIntent.GetBroadcast(context, widgetId, intent, PendingIntentFlags.Immutable);
        }

        //calls onUpdate method of the BaseAppWidget with all widgetIds as an array
        public static void UpdateWidgetsByIds(Context context, AppWidgetManager appWidgetManager, int[] ids)
        {
            // Runs BaseAppWidget's own OnUpdate on a fresh instance instead of sending an update
            // broadcast, so the OnUpdate overrides in SmallAppWidget and SquareAppWidget are not
            // run by this call.
            var intent = new BaseAppWidget();
            intent.OnUpdate(context, appWidgetManager, ids);
        }

        //disables the widget with the provided deviceId
        public static void DisableWidgetByDeviceId(Context context, System.Guid deviceId)
        {
            // This method has no try block, so exceptions from the widget manager or preferences
            // reach the caller.
            var manager = AppWidgetManager.GetInstance(context);
            var widgetProviders = manager.GetInstalledProvidersForPackage(context.PackageName, null);
            List<int> allWidgetIds = new List<int>();
            List<int> idsToDisable = new List<int>();

            foreach (var item in widgetProviders)
            {
                allWidgetIds.AddRange(manager.GetAppWidgetIds(item.Provider));
            }

            foreach (int widgetId in allWidgetIds)
            {
                // Compares against the Guid's default string form, the same form
                // UpdateWidgetDataForDevice matches on.
                if (AppWidgetHelper.LoadStringFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceIdString).Equals(deviceId.ToString()))
                {
                    if (AppWidgetHelper.SaveBoolInSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixHasDataBool, false))
                    {
                        idsToDisable.Add(widgetId);
                    }
                }
            }

            if (idsToDisable.Count > 0)
            {
                // As in DisableAllWidgets, once any matching widget was marked, all collected
                // widgets are redrawn, including those bound to other devices.
                AppWidgetHelper.UpdateWidgetsByIds(context, manager, allWidgetIds.ToArray());
            }
        }

        /// <summary>
        /// Maps a channel category to a drawable. Light, Gate and Door have their own images, and
        /// every other category gets the default device image; isLarge picks the _L variant over
        /// _S.
        /// </summary>
        public static int  GetChannelImageResource(ChannelCategory category , bool isLarge)
        {
            switch (category){

                case ChannelCategory.Light:
                    if (isLarge) return Resource.Drawable.LAMP_COLOR_L;
                    return Resource.Drawable.LAMP_COLOR_S;
                
                case ChannelCategory.Gate:
                    if(isLarge) return Resource.Drawable.GATE_COLOR_L;
                    return Resource.Drawable.GATE_COLOR_S;
                case ChannelCategory.Door:
                    if (isLarge) return Resource.Drawable.DOOR_COLOR_L;
                    return Resource.Drawable.DOOR_COLOR_S;


                default:
                    if (isLarge) return Resource.Drawable.DEFAULT_DEVICE_L;
                    return Resource.Drawable.DEFAULT_DEVICE_S;

            }
        }

        //updates the widget data associated with the provided device on widget channel changes
        public static void UpdateWidgetDataForDevice(Context context, IAppliance appliance)
        {
            try
            {
                // Collects the ids in the same way as DisableAllWidgets.
                var manager = AppWidgetManager.GetInstance(context);
                var widgetProviders = manager.GetInstalledProvidersForPackage(context.PackageName, null);
                List<int> allWidgetIds = new List<int>();
                List<int> idsToUpdate = new List<int>();

                foreach (var item in widgetProviders)
                {
                    allWidgetIds.AddRange(manager.GetAppWidgetIds(item.Provider));
                }
                foreach (int widgetId in allWidgetIds)
                {
                    // Only widgets bound to this appliance's device id are touched.
                    if (AppWidgetHelper.LoadStringFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceIdString).Equals(appliance.DeviceId.ToString()))
                    {
                        //get widgetinfo from appwidgetId
                       AppWidgetProviderInfo widgetInfo = manager.GetAppWidgetInfo(widgetId);

                        //get new channel data for widget
                        int widgetChannelAction = AppWidgetHelper.LoadIntFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelActionInt);

                        // Matches on the channel action stored as an int. A widget whose action
                        // matches no channel of the device (unset or removed) is skipped, so the
                        // later widgets are still updated and redrawn.
                        IChannel associatedChannel = appliance.Channels.FirstOrDefault(arg => ((int)arg.Action) == widgetChannelAction);
                        if (associatedChannel == null) continue;
                        // The channel name and the device name are both stored by their ToString
                        // text.
                        IChannelName c = associatedChannel.Name;

                        // Always stores the large image for the channel's category, whatever the
                        // widget's size.
                        AppWidgetHelper.SaveIntInSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIconResourceInt, AppWidgetHelper.GetChannelImageResource(associatedChannel.Category, true));
                        AppWidgetHelper.SaveStringInSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelNameString, c.ToString());
                        AppWidgetHelper.SaveStringInSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceNameString, appliance.Name.ToString());
                        // Setting has-data back to true undoes an earlier disable for this widget
                        // once its channel is found again.
                        AppWidgetHelper.SaveBoolInSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixHasDataBool, true);
                        idsToUpdate.Add(widgetId);
                    }
                }
                if (idsToUpdate.Count > 0)
                {
                    // Once any widget of this device was rewritten, all collected ids are redrawn.
                    AppWidgetHelper.UpdateWidgetsByIds(context, manager, allWidgetIds.ToArray());
                }
            }

            catch (Exception ex)
            {
            }
        }
           
    }
}
