/*
 * Receives the app's own relay broadcasts and turns them into messenger messages. An intent
 * without a parsable appliance Guid is dropped. A missing channel extra publishes a general
 * notification message; otherwise a relay message carries the appliance id and the channel as a
 * device action.
 */
using System;
using Android.App;
using Android.Content;
using Torvitec.BleApp.Core.Messages;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.BleApp.Android.Services;

[BroadcastReceiver(Enabled = true, Exported = false)]
[IntentFilter(new[] { ActionRelais })]
public class NotificationBroadcastReceiver : BroadcastReceiver
{
    public const string ActionRelais = "torvitec.bleapp.RELAIS";

    public const string ExtraApplianceId = "appliance";

    public const string ExtraChannelAction = "channel";

    private readonly IMvxMessenger _messageBus;

    // Android creates receivers through the parameterless constructor, so the messenger is
    // resolved from the IoC container here.
    public NotificationBroadcastReceiver()
        : this(Mvx.IoCProvider!.Resolve<IMvxMessenger>())
    {
    }

    public NotificationBroadcastReceiver(IMvxMessenger messageBus)
    {
        Guard.NotNull(messageBus, nameof(messageBus));

        _messageBus = messageBus;
    }

    public override void OnReceive(Context context, Intent intent)
    {
        Guard.NotNull(context, nameof(context));
        Guard.NotNull(intent, nameof(intent));

        global::Android.Util.Log.Error("test", "GetNotification");
        var applianceId = intent.GetStringExtra(ExtraApplianceId);
        if (!Guid.TryParse(applianceId, out var id))
            return;

        // -1 is the default when no channel extra exists. Any other value, such as 2, is cast to
        // DeviceAction as it is.
        var channel = intent.GetIntExtra(ExtraChannelAction, -1);
        if (channel == -1)
            _messageBus.Publish(new NotificationTriggeredMessage(this));
        else
            _messageBus.Publish(new NotificationTriggerRelaisMessage(this, id, (SAL.BlueConnect.API.Devices.DeviceAction)channel));
    }
}
