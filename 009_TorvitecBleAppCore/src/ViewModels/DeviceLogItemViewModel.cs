/*
 * Turns one device log entry into the text and icon name shown in a list row. The constructor
 * copies the timestamp and builds LogInformation once, through GenerateLogInformation, which
 * dispatches on the entry's LogTag to a formatter for that tag. Each formatter reads named tokens
 * from the entry's LogInfo through typed getters and joins "label: value" lines with "\n". Blocked
 * and relay entries also resolve a key name through key services from the IoC container, with a
 * fallback text. The text is fixed at construction and does not follow later changes to the entry.
 */
using System;
using System.Linq;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Models;
using MvvmCross;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.Localization;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class DeviceLogItemViewModel : BaseItemViewModel
    {
        private readonly DeviceLogEntry _deviceLogEntry;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IAppliance _appliance;
        private bool _busy;
        private string _logInformation;
        private string _timeStamp;
        private string _productId;
        private string _validationState;

        public string LogInformation
        {
            get => _logInformation;
            set => SetProperty(ref _logInformation, value);
        }

        public string TimeStampText
        {
            get => _timeStamp;
            set => SetProperty(ref _timeStamp, value);
        }


        /// <summary>
        /// SetAllProperties runs before the language binder is resolved, so building the text does
        /// not depend on the binder. A failed Resolve throws only after the properties are already
        /// set.
        /// </summary>
        public DeviceLogItemViewModel(DeviceLogEntry deviceLogEntry,IAppliance appliance)
        {

            Guard.NotNull(deviceLogEntry, nameof(deviceLogEntry));
            Guard.NotNull(appliance, nameof(appliance));

            _deviceLogEntry = deviceLogEntry;
            _appliance = appliance;
            SetAllProperties();

            var languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
            Guard.NotNull(languageBinder, nameof(languageBinder));
            _languageBinder = languageBinder;
        }

        /// <summary>
        /// Maps each known LogTag to its icon resource name. RELAIS and any tag not listed both
        /// give "ic_action".
        /// </summary>
        public string IconName
        {
            get
            {
                switch ( _deviceLogEntry.LogTag)
                {
                    case LogTag.REGISTER_ROOT: return "ic_register_root";
                    case LogTag.ACTION_REJECTED: return "ic_action_rejected";
                    case LogTag.BLOCKED_ADMIN: return "ic_admin_blocked";
                    case LogTag.BLOCKED_USER: return "ic_user_blocked";
                    case LogTag.BLOCKED_OTK: return "ic_otk_blocked";
                    case LogTag.CLOCKTIME_CHANGED: return "ic_clocktime_changed";
                    case LogTag.EXECUTED_ADMIN_ACTION: return "ic_admin_action";
                    case LogTag.IMPULS_WITH_CLOCK: return "ic_impuls_with_clock";
                    case LogTag.RELAIS: return "ic_action";
                    
                    default:
                        return "ic_action";
                }
            }
        }

        private void SetAllProperties()
        {
            // Formats the timestamp with its default ToString, so the text follows the current
            // culture of the thread that builds the row.
            TimeStampText = _deviceLogEntry.TimeStamp.ToString();

            LogInformation = GenerateLogInformation();
            RaiseAllPropertiesChanged();
        }

        private string GenerateLogInformation()
        {
            // BLOCKED_USER and BLOCKED_OTK share one formatter, which tells them apart by the OTK
            // id rather than by the tag. A tag without a formatter falls back to the entry's own
            // ToString.
            switch (_deviceLogEntry.LogTag)
            {
                case LogTag.REGISTER_ROOT:
                    return LogForRegisterRoot();
                    
                case LogTag.RELAIS:
                    return LogForRelaisToggled();
                    
                case LogTag.BLOCKED_ADMIN:
                    return LogForBlockedAdmin();
                    

                case LogTag.BLOCKED_USER:
                case LogTag.BLOCKED_OTK:
                    return LogForBlockedUserOrOTK();
                    

                case LogTag.EXECUTED_ADMIN_ACTION:
                    return LogForAdminAction();
                  

                case LogTag.CLOCKTIME_CHANGED:
                    return LogForClocktimeChanged();
                case LogTag.IMPULS_WITH_CLOCK:
                    return this.LogForImpulseWithClocktimeChange();
                    

                case LogTag.ACTION_REJECTED:
                    return this.LogForActionRejected();

                default:
                    return _deviceLogEntry.ToString();
                    
            }
        }

        /// <summary>
        /// Always writes the initiator, the action, the user/OTK flag and the notification type.
        /// The key name line is added only when the action says a user or one-time key executed it.
        /// It reuses the same token names, "UserID" and "OtkID", that GetKeyName needs.
        /// </summary>
        private string LogForActionRejected()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";

            DeviceLogValueAction action = this.GetActionFromLogEntry("Action");
            logInformation += $"\n{Strings.DeviceLogExecutedAction}: {action.Action.ToString()}";
            logInformation += $"\n{Strings.DeviceLogExecutedActionByUserOtk}: {(action.ExecutedByUserOrOTK ? Strings.CommonYes : Strings.CommonNo)}";
            if (action.ExecutedByUserOrOTK)
            {
                var userId = this.GetDeviceLogValueID("UserID");
                var otkId = this.GetDeviceLogValueID("OtkID");
                var keyName = this.GetKeyName((ushort)causingAdminId.ID, (byte)userId.ID, (ushort)otkId.ID, out bool isUserOnly);
                logInformation += $"\n{Strings.KeyNewnameHint}: {keyName}";
            }

            DeviceLogValueNotification notification = this.GetDeviceLogValueNotification("Notification");
            logInformation += $"\n{Strings.DeviceLogNotificationType}: {notification.Type.ToString()}";

            return logInformation;
        }

        private string LogForImpulseWithClocktimeChange()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";

            DeviceLogValueID toggledChannel = this.GetDeviceLogValueID("ToggledChannel");
            // Finds the channel whose ReadableChannelAction equals the logged id. If none matches,
            // FirstOrDefault gives null and the interpolation prints an empty value instead of
            // failing.
            IChannel channel = _appliance.Channels.FirstOrDefault(x => x.ReadableChannelAction == (ulong)toggledChannel.ID);
            logInformation += $"\n{Strings.DeviceLogToggledChannel}: {channel}";

            DeviceLogValueTime oldTime = this.GetDeviceLogValueTime("OldTime");
            // The "G" format gives the general date and short-less long time of the current
            // culture, e.g. a short date followed by hours, minutes and seconds.
            logInformation += $"\n{Strings.DeviceLogOldTime}: {oldTime.DateTime.ToString("G")}";

            DeviceLogValueTime newTime = this.GetDeviceLogValueTime("NewTime");
            logInformation += $"\n{Strings.DeviceLogNewTime}: {newTime.DateTime.ToString("G")}";

            return logInformation;
        }

        private string LogForClocktimeChanged()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";

            DeviceLogValueTime oldTime = this.GetDeviceLogValueTime("OldTime");
            logInformation += $"\n{Strings.DeviceLogOldTime}: {oldTime.DateTime.ToString("G")}";

            DeviceLogValueTime newTime = this.GetDeviceLogValueTime("NewTime");
            logInformation += $"\n{Strings.DeviceLogNewTime}: {newTime.DateTime.ToString("G")}";

            return logInformation;
        }

        private string LogForAdminAction()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";

            DeviceLogValueAction action = this.GetActionFromLogEntry("Action");
            logInformation += $"\n{Strings.DeviceLogExecutedAction}: {action.Action.ToString()}";
            logInformation += $"\n{Strings.DeviceLogExecutedActionByUserOtk}: {(action.ExecutedByUserOrOTK ? Strings.CommonYes : Strings.CommonNo)}";
            return logInformation;
        }

        /// <summary>
        /// GetKeyName reports through isUserOnly whether the OTK id was zero, and that choice
        /// decides the label. For example, OtkID 0 gives the blocked-user label, while OtkID 4
        /// gives the blocked-OTK label.
        /// </summary>
        private string LogForBlockedUserOrOTK()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";

            var userId = this.GetDeviceLogValueID("UserID");
            var otkId = this.GetDeviceLogValueID("OtkID");
            var keyName = this.GetKeyName((ushort)causingAdminId.ID, (byte)userId.ID, (ushort)otkId.ID, out bool isUserOnly);
            string blockedText = Strings.DeviceLogBlockedUser;
            if (!isUserOnly)
            {
                blockedText = Strings.DeviceLogBlockedOtk;
            }
            logInformation += $"\n{blockedText}: {keyName}";
            return logInformation;
        }

        private string LogForBlockedAdmin()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";
            // The blocked admin is shown as its raw id from the "AdminID" token, with no name
            // lookup.
            DeviceLogValueID blockedAdminId = this.GetDeviceLogValueID("AdminID");
            
            logInformation += $"\n{Strings.DeviceLogBlockedAdmin}: {blockedAdminId.ID}";
            return logInformation;
        }

        /// <summary>
        /// The user and OTK ids are read up front but used only for the key name at the end, after
        /// the channel line, so the text order is initiator, channel, key.
        /// </summary>
        private string LogForRelaisToggled()
        {
            DeviceLogValueID causingAdminId = this.GetDeviceLogValueID("CausingAdminId");
            string logInformation = $"{Strings.DeviceLogActionInitiator}: {causingAdminId.ID}";

            var userId = this.GetDeviceLogValueID("UserID");
            var otkId = this.GetDeviceLogValueID("OtkID");

            DeviceLogValueID toggledChannel = this.GetDeviceLogValueID("ToggledChannel");
            IChannel channel = _appliance.Channels.FirstOrDefault(x => x.ReadableChannelAction == (ulong)toggledChannel.ID);
            logInformation += $"\n{Strings.DeviceLogToggledChannel}: {channel}";

            var keyName = this.GetKeyName((ushort)causingAdminId.ID, (byte)userId.ID, (ushort)otkId.ID, out bool isUserOnly);
            logInformation += $"\n{Strings.KeyNewnameHint}: {keyName}";
            return logInformation;
        }

        private  string LogForRegisterRoot()
        {
            // Takes the value of the first token, whatever its key, and prints it through its
            // ToString. LINQ First throws if the entry has no tokens at all.
            return $"{Strings.DeviceLogActionInitiator}: {this._deviceLogEntry.LogInfo.LogToken.First().Value}";
        }

        /// <summary>
        /// Returns the value of the first token whose key matches exactly (case-sensitive). The
        /// typed getters below rely on this value being null when no token has the key.
        /// </summary>
        private DeviceLogValue GetLogValue(string key)
        {
            return this._deviceLogEntry.LogInfo.LogToken.FirstOrDefault(x => x.Key == key).Value;
        }

        private DeviceLogValueAction GetActionFromLogEntry(string key)
        {
            DeviceLogValue logValue = this.GetLogValue(key);

            // The "as" cast gives null both when the key is absent and when the stored value has
            // another type.
            return logValue as DeviceLogValueAction;
        }

        private DeviceLogValueTime GetDeviceLogValueTime(string key)
        {
            DeviceLogValue logValue = this.GetLogValue(key);

            return logValue as DeviceLogValueTime;
        }

        private DeviceLogValueNotification GetDeviceLogValueNotification(string key)
        {
            DeviceLogValue logValue = this.GetLogValue(key);

            return logValue as DeviceLogValueNotification;
        }

        /// <summary>
        /// A missing key yields a fresh DeviceLogValueID, so callers can read ID without a null
        /// check. A value of another type still comes back as null from the cast.
        /// </summary>
        private DeviceLogValueID GetDeviceLogValueID(string key)
        {
            DeviceLogValue logValue = this.GetLogValue(key);
            if (logValue == null)
            {
                logValue = new DeviceLogValueID();
            }
            return logValue as DeviceLogValueID;
        }

        /// <summary>
        /// A zero OTK id means a user key, built from the admin and user ids; any other OTK id
        /// means a one-time key, built from the admin id, 0xFF and the OTK id. For example, adminId
        /// 3, userId 5, otkId 0 builds the user-key id from (3, 5), while otkId 7 builds the
        /// one-time-key id from (3, 0xFF, 7). The key found on the device is then named through the
        /// stored key infos for this appliance.
        /// </summary>
        private string GetKeyName(ushort adminId, byte userId, ushort otkId, out bool isUserOnly)
        {
            var id = Guid.Empty;
            isUserOnly = otkId == 0;
            if (isUserOnly)
            {
                id = UserKey.KeyIdsToGuid(adminId, userId);
            }
            else
            {
                id = OneTimeKey.KeyIdsToGuid(adminId, 0xFF, otkId);
            }
            var key = Mvx.IoCProvider.Resolve<IDeviceExplorerProvider>().DeviceExplorer.KeyChain.KeyById(id, _appliance.DeviceId);
            var myKeys = Mvx.IoCProvider.Resolve<IKeyChainService>().KeysForDevice(_appliance);
                        var keyInformation = Mvx.IoCProvider.Resolve<IKeyStorageService>()
                            .LoadInfosForKeys(_appliance.DeviceId, myKeys);
                        var infoCollection =
                            new KeyInfoCollection(myKeys, keyInformation);

                        string name = String.Empty;

                        try
                        {
                            name = infoCollection.GetName(key);
                            // When the lookup yields the string form of Guid.Empty instead of a
                            // name, or throws, the name falls back to the raw ids, e.g. "UserId: 5
                            // - OtkId:0".
                            if(name == Guid.Empty.ToString())
                            {
                                name = $"UserId: {userId} - OtkId:{otkId}";
                            }
                        }
                        catch (Exception e)
                        {
                            name = $"UserId: {userId} - OtkId:{otkId}";
                        }

            return name;
        }
    }
}
