using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PAL.StorageInterface.Interfaces;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;

namespace SAL.BlueConnect.Cache
{
    /// <summary>
    /// Data shared by the IO services and the device services: the key list, the values the
    /// notifications of the last exchange brought and the IO event log. Notifications fill it;
    /// services read it when their command completes.
    /// </summary>
    internal class IOCache
    {
        /// <summary>
        /// Raised with the property name on every set of a notifying property (also of LogList).
        /// </summary>
        public event PropertyChangedEventHandler OnPropertyChanged = (a, b) => { };

        /// <summary>
        /// Raised for the events a BlueControl device sends on its own: DriveType, ErrorEvent,
        /// SystemInfo and SequenceEventState (when set as an event).
        /// </summary>
        public event PropertyChangedEventHandler OnDeviceEventsReceived = (a, b) => { };

        private bool _notificationsEnabled;
        private byte[] _challenge;
        private byte _driveType;
        private (byte errorId, byte remainingTime) _errorEvent;
        private Tuple<byte, short> _systemInfo;

        public IOCache(Storage storage, IDeviceExplorer deviceExplorer, uint smartphoneUniqueId)
        {
            Storage = storage;
            SmartphoneUniqueId = smartphoneUniqueId;
            Keys = new AuthenticationKeyList(storage);
            LogList = new IOLogList(this);
        }

        public Storage Storage { get; }

        public AuthenticationKeyList Keys { get; }

        /// <summary>
        /// Identifies this phone to a BlueControl device (BLUECONTROL_SET_UUID).
        /// </summary>
        public uint SmartphoneUniqueId { get; }

        public IOLogList LogList { get; }

        public bool NotificationsEnabled
        {
            get => _notificationsEnabled;
            set => Set(ref _notificationsEnabled, value);
        }

        /// <summary>
        /// The challenge of the last signed notification; the next signed command is signed with it.
        /// </summary>
        public byte[] Challenge
        {
            get => _challenge;
            set => Set(ref _challenge, value);
        }

        #region registration

        /// <summary>
        /// The device's public registration key (from its code), used to check its signature.
        /// </summary>
        public byte[] RegistrationKey { get; set; }

        /// <summary>
        /// The register key sent encrypted to the device; it signs REGISTER_ROOT and masks the root key.
        /// </summary>
        public byte[] RegisterKey { get; set; }

        public List<byte> Signature { get; } = new List<byte>();

        /// <summary>
        /// The root key read from the device, kept until its signature is verified.
        /// </summary>
        public Tuple<Guid, AuthenticationKey> Key { get; set; }

        public void AddKey(Guid deviceId, AuthenticationKey key)
        {
            Keys.Add(deviceId, key);
        }

        public void DeleteKey(Guid deviceId, Guid keyId)
        {
            Keys.RemoveKey(keyId, deviceId);
        }

        #endregion

        #region notification data

        public List<KeyValuePair<byte, short>> DeviceProperties { get; } = new List<KeyValuePair<byte, short>>();
        public List<KeyValuePair<byte, uint>> ServiceData { get; } = new List<KeyValuePair<byte, uint>>();
        public List<Tuple<byte, byte, byte, uint, byte>> ServiceErrorData { get; } = new List<Tuple<byte, byte, byte, uint, byte>>();
        public List<KeyValuePair<uint, uint>> ServiceFactoryResetData { get; } = new List<KeyValuePair<uint, uint>>();
        public List<KeyValuePair<uint, uint>> ServiceMaintenanceData { get; } = new List<KeyValuePair<uint, uint>>();
        public List<Tuple<byte, short, short, uint>> ServicePropertyHistory { get; } = new List<Tuple<byte, short, short, uint>>();
        public List<Tuple<byte, uint>> DailyRides { get; } = new List<Tuple<byte, uint>>();
        public List<Dictionary<string, object>> DeviceLog { get; } = new List<Dictionary<string, object>>();
        public List<string> NamesList { get; } = new List<string>();
        public List<Tuple<ushort, byte, ushort>> BlockedUsernames { get; } = new List<Tuple<ushort, byte, ushort>>();

        public ulong DeviceTime { get; set; }
        public short DeviceTimeUtcOffset { get; set; }
        public Tuple<ushort, byte, byte, uint, ushort, string> ProductionData { get; set; }
        public string SoftwareVersionForDevice { get; set; }
        public string StringNotification { get; set; }
        public string DOPNumber { get; set; }
        public byte MenuGroupNumber { get; set; }
        public short MenuGroupValue { get; set; }

        public byte EngineClass { get; set; }
        public byte EngineType { get; set; }
        public byte Mode { get; set; }
        public byte[] SwVersionDisplay { get; set; } = new byte[0];
        public byte[] SwVersionControlUnit { get; set; } = new byte[0];

        /// <summary>
        /// Counts the BlueControl commands sent in a connection.
        /// </summary>
        public byte SequenceNumber { get; set; }

        #endregion

        #region device events

        public byte DriveType
        {
            get => _driveType;
            set { _driveType = value; RaiseDeviceEvent(); }
        }

        public (byte errorId, byte remainingTime) ErrorEvent
        {
            get => _errorEvent;
            set { _errorEvent = value; RaiseDeviceEvent(); }
        }

        public Tuple<byte, short> SystemInfo
        {
            get => _systemInfo;
            set { _systemInfo = value; RaiseDeviceEvent(); }
        }

        public SequenceEventState SequenceEventState { get; private set; }

        /// <summary>
        /// A state the device sends as event is passed on to OnDeviceEventsReceived; one answering a
        /// command is only kept for the command's completion.
        /// </summary>
        public void SetSequenceEventState(SequenceEventState state, bool isEvent)
        {
            SequenceEventState = state;
            if (isEvent)
                RaiseDeviceEvent(nameof(SequenceEventState));
        }

        #endregion

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            RaisePropertyChanged(propertyName);
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RaiseDeviceEvent([CallerMemberName] string propertyName = null)
        {
            OnDeviceEventsReceived(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Log of the IO router's events, each with an optional detail (an action, a challenge...).
    /// </summary>
    internal class IOLogList
    {
        private readonly IOCache _cache;

        public IOLogList(IOCache cache)
        {
            _cache = cache;
        }

        public List<LogEvent> Events { get; } = new List<LogEvent>();

        public List<object> EventInfos { get; } = new List<object>();

        public void SetEvent(LogEvent logEvent, object info = null)
        {
            Events.Add(logEvent);
            EventInfos.Add(info);
            _cache.RaisePropertyChanged(nameof(IOCache.LogList));
        }

        /// <summary>
        /// The newest entry as text ("event" or "event: info"); empty while the log is empty.
        /// </summary>
        public string LastEntry()
        {
            if (Events.Count == 0)
                return string.Empty;
            object info = EventInfos.Last();
            return info == null ? Events.Last().ToString() : Events.Last() + ": " + info;
        }
    }
}
