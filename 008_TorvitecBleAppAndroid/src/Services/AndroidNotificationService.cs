/*
 * Posts, replaces and cancels the app's Android notifications through NotificationManagerCompat.
 * The constructor creates the app's single channel on systems with channels, and every builder
 * posts into that channel id. Message notifications get an id from their text and icon, so
 * identical messages replace each other; on channel systems they also carry a tap intent to the
 * launcher activity. Appliance notifications are keyed by the appliance id and carry one broadcast
 * action per channel. The small icon and accent color come from the package name and the current
 * night mode.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Torvitec.App.Android;
using Torvitec.App.Android.Extensions.Content;
using Torvitec.App.Android.Platform;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Views;
using Torvitec.Core;
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Torvitec.App.Core.Interfaces;
using UTIL.Extensions;

namespace Torvitec.BleApp.Android.Services
{
    public class AndroidNotificationService : ContextWrapper, IApplianceNotificationService
    {
        /// <summary>
        /// The same id names the channel created in the constructor and the channel every builder
        /// posts into, so both places must change together.
        /// </summary>
        private const string DefaultNotificationChannelId = "torvitec.bleapp.android";

        private readonly Context _context;
        private NotificationManagerCompat _notificationManager;

        public AndroidNotificationService(Context context) : base(context)
        {
            Guard.NotNull(context, nameof(context));

            _context = context;
            _notificationManager = NotificationManagerCompat.From(context);

            // On systems with channels a notification is not shown unless its channel exists, so
            // the channel is created before anything is posted.
            if (SystemCapabilities.HasNotificationChannels)
                // Create Notification Channel on Android O
                CreateNotificationChannel();
        }

        public Task CloseAllNotifications()
        {
            // Cancels every notification this app has posted, appliance notifications included.
            _notificationManager.CancelAll();
            return Task.CompletedTask;
        }

        public Task<bool> AreNotificationsEnabled()
        {
            return Task.FromResult(_notificationManager.AreNotificationsEnabled());
        }

        /// <summary>
        /// Prompts for nothing; it reports the current enabled state, the same as
        /// AreNotificationsEnabled.
        /// </summary>
        public Task<bool> RequestAuthorization()
        {
            return AreNotificationsEnabled();
        }

        public Task CreateNotificationForMessage(string message, string title = null, NotificationKind kind = NotificationKind.Error)
        {
            Guard.NotNull(message, nameof(message));
            // Error uses the plain notification icon; Push and every other kind use the branded
            // ImageName icon.
            var icon = kind switch
            {
                NotificationKind.Error => Resource.Drawable.NotificationIcon,
                NotificationKind.Push => ImageName,
                _ => ImageName,
            };
            // The id is the message hash XOR the icon id. Posting the same text with the same icon
            // again replaces the earlier notification instead of adding one, while the same text
            // sent as Error and as Push gives two ids.
            var hashKey = message.GetHashCode() ^ icon;
            Notification notification = null;
            // Only the channel path sets a content intent and the accent color; the compat builder
            // used on older systems sets neither.
            if (SystemCapabilities.HasNotificationChannels)
                notification = BuildBaseNotificationForChannels(title, message, icon, kind).Build();
            else
                notification = BuildBaseNotification(title, message, icon).Build();

            _notificationManager.Notify(hashKey,notification);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The close range notification of an appliance: one action per channel offered for
        /// notifications, each sending the RELAIS broadcast that NotificationBroadcastReceiver
        /// turns into the channel's command.
        /// </summary>
        public Task CreateNotificationForAppliance(IAppliance appliance, IDevice device)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(device, nameof(device));

            var channelDefaults = Mvx.IoCProvider.Resolve<IChannelDefaultsService>();
            // Posted into the default channel at high priority; SetOnlyAlertOnce keeps re-posts
            // under the same id from sounding again.
            var builder = new NotificationCompat.Builder(_context, DefaultNotificationChannelId)
                        .SetSmallIcon(ImageName)
                        .SetContentTitle(appliance.Name.ToString())
                        .SetContentText(NotificationInfo)
                        .SetPriority((int)NotificationPriority.High)
                        .SetAutoCancel(true)
                        .SetOnlyAlertOnce(true);

            // Only channels that IChannelDefaultsService allows for notifications on the device's
            // product become actions; when none are left, the notification has no buttons.
            foreach (var channel in appliance.Channels.Where(c => channelDefaults.IsAvailableForNotifications(device.BluetoothService.Product, c)))
            {
                // An explicit broadcast to NotificationBroadcastReceiver, carrying the appliance
                // id as a string and the channel action as an int.
                var intent = new Intent(_context, typeof(NotificationBroadcastReceiver))
                             .SetAction(NotificationBroadcastReceiver.ActionRelais)
                             .PutExtra(NotificationBroadcastReceiver.ExtraApplianceId, appliance.DeviceId.ToString())
                             .PutExtra(NotificationBroadcastReceiver.ExtraChannelAction, (int)channel.Action);
                // A request code per appliance and channel keeps each action's extras apart.
                var relais = PendingIntent.GetBroadcast(_context, NotificationIdFor(appliance.DeviceId) ^ (int)channel.Action, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
                builder.AddAction(new NotificationCompat.Action.Builder(Resource.Drawable.NotificationIcon, channel.Name.ToString(), relais).Build());
            }

            // CloseNotificationForAppliance cancels by this same id, so both must keep using
            // NotificationIdFor.
            _notificationManager.Notify(NotificationIdFor(appliance.DeviceId), builder.Build());
            return Task.CompletedTask;
        }

        public Task CloseNotificationForAppliance(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            return CloseNotificationForAppliance(appliance.DeviceId);
        }

        public Task CloseNotificationForAppliance(Guid applianceId)
        {
            _notificationManager.Cancel(NotificationIdFor(applianceId));
            return Task.CompletedTask;
        }

        /// <summary>
        /// One notification per appliance, so a new one replaces the appliance's earlier one.
        /// </summary>
        private static int NotificationIdFor(Guid applianceId) => applianceId.GetHashCode();

        /// <summary>
        /// Opens the system's per-app notification settings only where channels exist; elsewhere it
        /// returns false, which matches CanChangeNotificationSettingsInApp being true there.
        /// </summary>
        public bool OpenNotificationSettings()
        {
            if (!SystemCapabilities.HasNotificationChannels)
            {
                return false;
            }

            var systemNotificationService = this.GetSystemService<NotificationManager>(NotificationService);

            // NewTask is set because the context need not be an Activity, and Android requires
            // that flag to start an activity from a non-activity context.
            var intent = new Intent("android.settings.APP_NOTIFICATION_SETTINGS")
                            .AddFlags(ActivityFlags.NewTask)
                            .PutExtra("android.provider.extra.APP_PACKAGE", PackageName);

            _context.StartActivity(intent);
            return true;
        }

        /// <summary>
        /// Text shown in appliance notifications: the collapsed wording before Oreo, the full
        /// wording from Oreo on.
        /// </summary>
        string NotificationInfo
        {
            get
            {
                if (!SystemCapabilities.IsOreoOrNewer)
                    return Core.Strings.NotificationInfoCollapsed;

                return Core.Strings.NotificationInfo;
            }
        }

        public bool CanChangeNotificationSettingsInApp
        {
            get
            {
                return !SystemCapabilities.HasNotificationChannels;
            }
        }

        /// <summary>
        /// Runs on each construction; re-creating a channel that already exists with this id does
        /// not reset the user's choices for it.
        /// </summary>
        void CreateNotificationChannel()
        {
            var name = Core.Strings.NotificationChannel;
            var importance = NotificationImportance.High;

            var channel = new NotificationChannel(DefaultNotificationChannelId, name, importance);
            channel.LockscreenVisibility = NotificationVisibility.Public;
            channel.EnableVibration(true);
            channel.SetShowBadge(false);
            // The light color is taken from the night mode at the moment the channel is created.
            channel.LightColor = this.ArgbImageColor;

            var notificationManager = this.GetSystemService<NotificationManager>(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// The tap intent reopens the launcher activity and clears the activities above it. Only
        /// Push notifications add an extra, keyed by the kind's name, holding the title and the MD5
        /// hash of the message.
        /// </summary>
        private PendingIntent IntentForTap(NotificationKind notificationKind, string title, string message)
        {
            // Create Notification Intent
            var intent = new Intent(this._context, MainApplication.LauncherActivityType);
            intent.AddFlags(ActivityFlags.ClearTop);

            var FirebaseMessage = new FirebaseMessage(title, message.Md5Hash());

            if (notificationKind == NotificationKind.Push)
                intent.PutExtra(notificationKind.ToString(), FirebaseMessage.ToString());

            // Every tap intent uses request code 0 with UpdateCurrent, so a newer notification's
            // extras replace those in the PendingIntent that earlier notifications also hold.
            return PendingIntent.GetActivity(_context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

        }


        /// <summary>
        /// Compat builder without a channel id, used only where the system has no channels; it sets
        /// no tap intent.
        /// </summary>
        private NotificationCompat.Builder BuildBaseNotification(string message, int icon)
        {
            var builder = new NotificationCompat.Builder(this._context)
                        .SetSmallIcon(icon)
                        .SetContentText(message)
                        .SetPriority((int)NotificationPriority.High)
                        .SetAutoCancel(true)
                        .SetStyle(new NotificationCompat.BigTextStyle())
                        .SetOnlyAlertOnce(true);

            return builder;
        }


        /// <summary>
        /// Takes the message first and the title third; the title-first overload below reorders its
        /// arguments into this order.
        /// </summary>
        Notification.Builder BuildBaseNotificationForChannels(string message, int icon, string title, NotificationKind notificationKind)
        {
            var builder = new Notification.Builder(this._context, DefaultNotificationChannelId)
                        .SetSmallIcon(icon)
                        .SetContentText(message)
                        .SetPriority((int)NotificationPriority.High)
                        .SetAutoCancel(true)
                        .SetStyle(new Notification.BigTextStyle())
                        .SetColor(this.ArgbImageColor)
                        .SetColorized(true)
                        .SetContentIntent(this.IntentForTap(notificationKind, title, message))
                        .SetOnlyAlertOnce(true);
            return builder;
        }

        private NotificationCompat.Builder BuildBaseNotification(string title, string message, int icon)
        {
            var builder = BuildBaseNotification(message, icon);
            builder.SetContentTitle(title);

            return builder;
        }

        private Notification.Builder BuildBaseNotificationForChannels(string title, string message, int icon, NotificationKind notificationKind)
        {
            var builder = BuildBaseNotificationForChannels(message, icon, title, notificationKind);
            builder.SetContentTitle(title);

            return builder;
        }

        /// <summary>
        /// The small icon is chosen by package name, so each branded build shows its own icon.
        /// Unknown packages get the Torvitec icon.
        /// </summary>
        public int ImageName
        {
            get
            {
                return ApplicationContext.PackageName switch
                {
                    "eu.torvitec.midazo.telnotra" => Resource.Drawable.NotificationIconWithBgMidazo,
                    "eu.torvitec.velretix.telnotra" => Resource.Drawable.NotificationIconWithBgVelretix,
                    "eu.torvitec.cynetec.telnotra" => Resource.Drawable.NotificationIconWithBgCynetec,
                    "eu.torvitec.cymero.telnotra" => Resource.Drawable.NotificationIconWithBgCymero,
                    _ => Resource.Drawable.NotificationIconWithBgTorvitec,
                };
            }
        }

        /// <summary>
        /// The Velretix build always uses its own color. Other builds pick a light or dark color
        /// from the current night mode.
        /// </summary>
        public int ArgbImageColor
        {
            get
            {
                if (ApplicationContext.PackageName == "eu.torvitec.velretix.telnotra")
                {
                    return Colors.NotificationVelretix.ToArgb();
                }
                if (IsDarkTheme())
                {
                    return Colors.NotificationTorvitecDark.ToArgb();
                }
                else
                {
                    return Colors.NotificationTorvitec.ToArgb();
                }
            }
        }

        private bool IsDarkTheme()
        {
            // UiMode holds several fields. Masking with NightMask keeps only the night bits, which
            // equal NightYes only when night mode is on, not when it is off or undefined.
            var nightModeFlags = Resources.Configuration.UiMode & global::Android.Content.Res.UiMode.NightMask;
            return nightModeFlags == global::Android.Content.Res.UiMode.NightYes;
        }
    }
}
