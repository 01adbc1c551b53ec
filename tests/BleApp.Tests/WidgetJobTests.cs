/*
 * This test drives the widget configuration page the way the home screen opens it, with a widget
 * id in its intent. It presses Create and checks that the chosen appliance and channel are saved
 * in the shared preferences under that id.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Widget;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Widget;
using Torvitec.BleApp.Core;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class WidgetJobTests
{
    [Fact]
    public async Task The_widget_configuration_stores_the_chosen_appliance_and_channel()
    {
        var appliance = await BleAppUnderTest.Appliance;
        // Any id works here; it only has to match between the intent and the preference lookups.
        const int widgetId = 17;

        // The home screen places the widget and opens its configuration page.
        var page = new AppWidgetConfigurationActivity { Intent = new Intent().PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId) };
        new Instrumentation().CallActivityOnCreate(page, null);
        var create = page.FindViewById<Button>(Resource.Id.widget_create)!;
        // The button shows the create text only once the appliances and channels are offered.
        await BleAppUnderTest.Until(() => create.Text == Strings.WidgetCreate, "the page offers the appliances and their channels");
        create.PerformClick();

        // The device id stored for the widget must match exactly one known appliance.
        var stored = BleAppUnderTest.Resolve<Torvitec.BleApp.Core.Services.IAppliancesService>().KnownDevices
            .Single(a => a.DeviceId.ToString() == AppWidgetHelper.LoadStringFromSharedPrefs(page, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceIdString));
        // The stored channel action must belong to one of that appliance's channels.
        Assert.Contains(stored.Channels, c => (int)c.Action == AppWidgetHelper.LoadIntFromSharedPrefs(page, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelActionInt));
        Assert.True(page.IsFinishing);
    }
}
