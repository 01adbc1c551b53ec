/*
 * Home-screen widget provider for the 2x2 layout named by widgetinfo_2x2. Each override only
 * forwards to BaseAppWidget, so drawing and click handling come entirely from the base class. It
 * registers under a fixed Java name and listens for the system update broadcast.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Android.Widget
{
    [BroadcastReceiver(Enabled = true)]
    [Register("eu.torvitec.ast.telnotra.SquareAppWidget")]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widgetinfo_2x2")]
    public class SquareAppWidget : BaseAppWidget
    {
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
           // Update adds nothing beyond the base class, unlike SmallAppWidget, which also sets the
           // icon.
           base.OnUpdate(context, appWidgetManager, appWidgetIds);
        }

        public async override void OnReceive(Context context, Intent intent)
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
