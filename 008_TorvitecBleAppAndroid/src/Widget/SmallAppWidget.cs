/*
 * Home-screen widget provider for the 1x1 layout that adds a package-specific app icon to the
 * shared BaseAppWidget behaviour. On update it lets the base class draw first. Then, for each
 * widget, it builds a view from the provider's initial layout, sets the icon image and merges the
 * view in with a partial update. The other callbacks only forward to the base class.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Widget;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Android.Widget.StateMachine;
using SAL.BlueConnect.API.Devices;
using Android.Runtime;
using static Torvitec.BleApp.Android.Widget.StateMachine.AndroidWidgetCommandStateMachine;
using static Android.Content.ClipData;

namespace Torvitec.BleApp.Android.Widget
{
    /// <summary>
    /// Registers under a fixed Java name, listens for the system widget update broadcast, and
    /// points the system at widgetinfo_1x1 for the size and the initial layout.
    /// </summary>
    [BroadcastReceiver(Enabled = true)]
    [Register("eu.torvitec.ast.telnotra.SmallAppWidget")]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widgetinfo_1x1")] //square
    public class SmallAppWidget : BaseAppWidget
    {
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            base.OnUpdate(context, appWidgetManager, appWidgetIds);
            foreach (int id in appWidgetIds)
            {

                var widgetInfo = appWidgetManager.GetAppWidgetInfo(id);
                // The layout id comes from the provider info of this widget id, so the view
                // matches whatever layout that info names.
                RemoteViews smallView = new RemoteViews(context.PackageName, widgetInfo.InitialLayout);
                // Logs the package name at error level under the tag "test" on every update of
                // every widget.
                global::Android.Util.Log.Error("test", context.PackageName);

                // The icon is chosen by package name, so one source serves several app packages.
                // Any package not listed gets the torvitec icon.
                switch (context.PackageName)
                {
                    case "eu.torvitec.midazo.telnotra":
                        smallView.SetImageViewResource(Resource.Id.Channel_Icon, Resource.Mipmap.appIcon_midazo);
                        break;
                    case "eu.torvitec.cynetec.telnotra":
                        smallView.SetImageViewResource(Resource.Id.Channel_Icon, Resource.Mipmap.appIcon_cynetec);
                        break;
                    case "eu.torvitec.cymero.telnotra":
                        smallView.SetImageViewResource(Resource.Id.Channel_Icon, Resource.Mipmap.appIcon_cymero);
                        break;
                    case "eu.torvitec.velretix.telnotra":
                        smallView.SetImageViewResource(Resource.Id.Channel_Icon, Resource.Mipmap.appIcon_velretix);
                        break;
                    default:
                        smallView.SetImageViewResource(Resource.Id.Channel_Icon, Resource.Mipmap.appIcon_torvitec);
                        break;

                }
                

                // This view is merged after base.OnUpdate has run for the same ids.
                appWidgetManager.PartiallyUpdateAppWidget(id, smallView);

            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);
        }
        public override void OnDeleted(Context context, int[] appWidgetIds)
        {
            base.OnDeleted(context, appWidgetIds);
        }

        public override void OnDisabled(Context context)
        {
            base.OnDisabled(context);
        }
    }
}
