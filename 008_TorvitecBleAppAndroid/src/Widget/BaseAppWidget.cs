/*
 * Drives an Android home-screen widget that shows a stored device channel and runs a device
 * command when it is tapped. OnUpdate reads each widget's settings from shared preferences, keyed
 * by widget id. It then either shows only a go-to-app prompt or fills in the device name, channel
 * name and icon, and wires a tap to a pending intent aimed at the subclass that matches the
 * layout. OnReceive handles that tap: it reloads the same settings, parses the device id and
 * action, and starts a command state machine only if the static busy flag can be claimed. The
 * finish handler and Dispose both detach the handler, dispose the machine and clear the flag, so a
 * later tap can start a new command.
 */
using System;
using Android.Appwidget;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Torvitec.BleApp.Android.Widget.StateMachine;
using Torvitec.BleApp.Core.ExternalCommandStatemachine;
using HAL.Android.Timing;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Android.Widget
{
    public class BaseAppWidget : AppWidgetProvider
    {
        /// <summary>
        /// Set only in OnReceive after the busy flag is claimed, and cleared to null in Dispose.
        /// </summary>
        private AndroidWidgetCommandStateMachine _androidWidgetCommandStateMachine = null;

        // Shared across receiver instances, since each broadcast gets a new one.
        private static int _commandBusy = 0;

        /// <summary>
        /// These three fields hold values parsed from the most recent tap broadcast handled by this
        /// instance.
        /// </summary>
        private Guid deviceId;
        private DeviceAction deviceAction;
        private int widgetId;

        /// <summary>
        /// Is called when an widget or many widgets update cylce happen. This can happen at booting the phone or when the update period is over
        /// </summary>
        /// <param name="context"></param>
        /// <param name="appWidgetManager"></param>
        /// <param name="appWidgetIds"></param>
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // Each id is handled on its own; 0 is AppWidgetManager's invalid widget id and is
            // skipped.
            foreach (var appWidgetId in appWidgetIds)
            {
                if (appWidgetId != 0)
                {
                    var appWdgetProviderInfo = appWidgetManager.GetAppWidgetInfo(appWidgetId);
                    // The views come from the provider's initial layout, and the same layout
                    // resource id picks the tap target in the switch below.
                    var remoteViews = new RemoteViews(context.PackageName, appWdgetProviderInfo.InitialLayout);

                    Type receiverType = typeof(BaseAppWidget);

                    // Every setting is read under this widget's id, so two widgets of the same
                    // type can point at different devices and channels.
                    string deviceName = AppWidgetHelper.LoadStringFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceNameString);
                    string deviceId = AppWidgetHelper.LoadStringFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceIdString);
                    string intentAction = AppWidgetHelper.LoadStringFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIntentActionString);
                    string channelName = AppWidgetHelper.LoadStringFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelNameString);
                    int channelIcon = AppWidgetHelper.LoadIntFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIconResourceInt);
                    int channelAction = AppWidgetHelper.LoadIntFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelActionInt);
                    int widgetLayout = AppWidgetHelper.LoadIntFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixWidgetLayoutInt);
                    bool hasData = AppWidgetHelper.LoadBoolFromSharedPrefs(context, appWidgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixHasDataBool);
                    
                    // Check State - missing or exists already -> set remoteViews visibilities and update widget with new information
                    if (deviceId == string.Empty || !hasData)
                    {
                        remoteViews.SetViewVisibility(Resource.Id.appWidgetChannelLL, ViewStates.Invisible);
                        remoteViews.SetViewVisibility(Resource.Id.appWidgetAddTextLL, ViewStates.Invisible);
                        remoteViews.SetViewVisibility(Resource.Id.appWidgetGotoAppTextTV, ViewStates.Visible);

                        appWidgetManager.UpdateAppWidget(appWidgetId, remoteViews);
                    }
                    else
                    {
                        // For example, widget_layout_small sends taps on the small icon to
                        // SmallAppWidget with the stored intent action. Any layout not listed here
                        // gets no tap handler and keeps BaseAppWidget as the receiver type.
                        switch (appWdgetProviderInfo.InitialLayout)
                        {
                            case Resource.Layout.widget_layout_small:
                                receiverType = typeof(SmallAppWidget);
                                remoteViews.SetOnClickPendingIntent(Resource.Id.appWidgetSmallChannelIconIconIV, AppWidgetHelper.GetPendingSelfIntent(context, intentAction, appWidgetId, receiverType));
                                break;
                            case Resource.Layout.widget_layout_square:
                                receiverType = typeof(SquareAppWidget);
                                remoteViews.SetOnClickPendingIntent(Resource.Id.appWidgetSquareChannelIconIconIV, AppWidgetHelper.GetPendingSelfIntent(context, intentAction, appWidgetId, receiverType));
                                break;
                            default:
                                receiverType = typeof(BaseAppWidget);
                                break;
                        }

                        // These visibilities are the reverse of the no-data branch: the channel
                        // block is shown and the go-to-app text is hidden.
                        remoteViews.SetViewVisibility(Resource.Id.appWidgetChannelLL, ViewStates.Visible);
                        remoteViews.SetViewVisibility(Resource.Id.appWidgetAddTextLL, ViewStates.Invisible);
                        remoteViews.SetViewVisibility(Resource.Id.appWidgetGotoAppTextTV, ViewStates.Invisible);

                        remoteViews.SetTextViewText(Resource.Id.appWidgetChannelNameTextTV, channelName);
                        remoteViews.SetTextViewText(Resource.Id.appWidgetBasicTitleTV, deviceName);

                        // The icon is stored in preferences as a drawable resource id and applied
                        // here as-is.
                        remoteViews.SetImageViewResource(Resource.Id.appWidgetChannelActionIconIV, channelIcon);

                        appWidgetManager.UpdateAppWidget(appWidgetId, remoteViews);
                    }
                }
            }
        }

        //intent is send with clickpendingintent
        public override void OnReceive(Context context, Intent intent)
        {
            ContextWrapper cw = new ContextWrapper(context);
            // The base provider sends the standard widget broadcasts to OnUpdate, OnDeleted and
            // OnDisabled, so the tap handling below runs after that.
            base.OnReceive(context, intent);

            if (AppWidgetHelper.WidgetClickIntentAction.Equals(intent.Action))
            {
                // If the extra is missing this gives 0, and the settings are then looked up under
                // widget id 0.
                widgetId = intent.GetIntExtra("appWidgetId", 0);

                Log.Error("test", widgetId.ToString());

                string deviceName = AppWidgetHelper.LoadStringFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceNameString);
                string deviceIdString = AppWidgetHelper.LoadStringFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceIdString);
                string intentAction = AppWidgetHelper.LoadStringFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIntentActionString);
                string channelName = AppWidgetHelper.LoadStringFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelNameString);
                int channelIcon = AppWidgetHelper.LoadIntFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIconResourceInt);
                int channelAction = AppWidgetHelper.LoadIntFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelActionInt);
                int widgetLayout = AppWidgetHelper.LoadIntFromSharedPrefs(context, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixWidgetLayoutInt);

                // Guid.Parse throws if the stored string is null or not in GUID format, and that
                // exception leaves OnReceive before any state machine is created.
                deviceId = System.Guid.Parse(deviceIdString);

                Log.Error("test", deviceId.ToString());

                // The stored int is cast to the enum without a range check, so a value with no
                // named member passes through unchanged.
                deviceAction = (DeviceAction)channelAction;

                Log.Error("test", deviceAction.ToString());
                
                // Start Statemachine here!
                if (_androidWidgetCommandStateMachine == null && System.Threading.Interlocked.CompareExchange(ref _commandBusy, 1, 0) == 0)
                {
                    // timer dependency register before widget state machine is started
                    try
                    {
                        // If registering the timer throws, only the message is logged and the
                        // state machine is still created.
                        NativeTimer.RegisterDependency();
                        Log.Error("test", "Register >> NativeTimer");
                    }
                    catch (Exception e)
                    {
                        Log.Error("test", e.Message);
                    }

                    // The machine gets the parsed device id and action plus this receiver's
                    // context. The finish handler is attached right after, so the flag is released
                    // when the command completes.
                    _androidWidgetCommandStateMachine = new AndroidWidgetCommandStateMachine(deviceId, deviceAction, context);
                    _androidWidgetCommandStateMachine.OnStateMachineFinished += OnAndroidWidgetStateMachineFinished;
                }
                else
                {
                    // When another command holds the flag, this tap is dropped with only a warning
                    // and is not queued.
                    Log.Warn("Widget", "Command won't be executed! (Busy)");
                }
            }
        }

        /// <summary>
        /// The order matters: detach first so the disposed machine cannot call back again, then
        /// dispose it, then reset the shared flag so the next tap's CompareExchange from 0 to 1 can
        /// succeed.
        /// </summary>
        private void OnAndroidWidgetStateMachineFinished(ExternalCommandStateMachineBase sender, ExternalCommandResult result)
        {
            Log.Error("test", "Get StateMachineFinished with result: " + result.ToString());

            // Deregister event and dispose statemachine
            _androidWidgetCommandStateMachine.OnStateMachineFinished -= OnAndroidWidgetStateMachineFinished;
            _androidWidgetCommandStateMachine.Dispose();
            System.Threading.Interlocked.Exchange(ref _commandBusy, 0);

            // Disposing the receiver runs the Dispose(bool) override below.
            base.Dispose();
        }

        public override void OnDeleted(Context context, int[] appWidgetIds)
        {
            base.OnDeleted(context, appWidgetIds);

            foreach (var widgetId in appWidgetIds)
            {
                // Each removed widget's preference file is deleted, so its stored device and
                // channel settings are gone.
                AppWidgetHelper.DeleteSharedPrefsFile(context, widgetId);
            }
        }

        public override void OnDisabled(Context context)
        {
            base.OnDisabled(context);
        }

        /// <summary>
        /// The flag is also released here, so a receiver torn down before its machine finishes does
        /// not leave later taps reporting busy.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_androidWidgetCommandStateMachine != null)
            {
                _androidWidgetCommandStateMachine.OnStateMachineFinished -= OnAndroidWidgetStateMachineFinished;
                _androidWidgetCommandStateMachine.Dispose();
                _androidWidgetCommandStateMachine = null;
                System.Threading.Interlocked.Exchange(ref _commandBusy, 0);
                
                Log.Error("test", "Finish Disposing");
            }

            // The base provider's own disposal runs last, after the state machine has been
            // released.
            base.Dispose(disposing);
        }
    }
}
