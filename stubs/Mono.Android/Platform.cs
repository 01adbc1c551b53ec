// Stand-in for the remaining Mono.Android namespaces the apps call: Android (Manifest, Resource),
// Android.Net, Android.Provider, Android.Locations, Android.Webkit, Android.Bluetooth,
// Android.Appwidget, Android.Gms.Common (Play services) and Xamarin.Android.Net. Plain: the host
// has a Bluetooth LE adapter, switched on, whose radio finds no device; no location provider, no
// Play services and no web engine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.Content;
using Android.Util;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string Camera = "android.permission.CAMERA";
        }
    }

    /// <summary>The framework's resource ids (android.R): distinct numbers in the framework range.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Icon = 0x01020006;
            public const int List = 0x0102000a;
            public const int Progress = 0x0102000d;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Title = 0x01020016;
            public const int Toggle = 0x01020017;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int CloseButton = 0x01020027;
            public const int Home = 0x0102002c;
            public const int Mask = 0x0102002e;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private Uri(string text) { _text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null;
        public string Path => System.Uri.TryCreate(_text, UriKind.Absolute, out var uri) ? uri.AbsolutePath : _text;
        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The host's secure settings: an id made once per process.</summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? HostId : null;

            private static readonly string HostId = Guid.NewGuid().ToString("N").Substring(0, 16);
        }
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        /// <summary>The host has no location provider.</summary>
        public IList<string> GetProviders(bool enabledOnly) => new List<string>();
        public bool IsProviderEnabled(string provider) => false;
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Widget.FrameLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public WebViewClient WebViewClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void LoadData(string data, string mimeType, string encoding) => Url = null;
        /// <summary>Nothing is fetched or shown: the view only keeps what it was asked to load.</summary>
        public virtual void LoadUrl(string url) => Url = url;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Url = baseUrl;
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
    }
}

namespace Android.Bluetooth
{
    public enum State { Off = 10, TurningOn = 11, On = 12, TurningOff = 13 }

    /// <summary>The host's Bluetooth service and its one adapter.</summary>
    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    /// <summary>On until switched off; each switch is broadcast as Android does (ActionStateChanged).</summary>
    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        internal BluetoothAdapter() { }

        public bool IsEnabled { get; private set; } = true;
        public bool Enable() => Switch(true);
        public bool Disable() => Switch(false);

        private bool Switch(bool on)
        {
            IsEnabled = on;
            App.Application.Context?.SendBroadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)(on ? State.On : State.Off)));
            return true;
        }
        public LE.BluetoothLeScanner BluetoothLeScanner { get; } = new LE.BluetoothLeScanner();
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string address, string name) { Address = address; Name = name; }
        public string Address { get; }
        public string Name { get; }

        /// <summary>No radio is here: the connection never comes up.</summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback) => new BluetoothGatt();
    }

    public enum GattStatus { Success = 0, Failure = 257 }
    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }
    public enum GattServiceType { Primary = 0, Secondary = 1 }
    [Flags] public enum GattProperty { Read = 2, WriteNoResponse = 4, Write = 8, Notify = 16, Indicate = 32 }

    public class BluetoothGatt : Java.Lang.Object
    {
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();
        public bool DiscoverServices() => false;
        public void Disconnect() { }
        public void Close() { }
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) => false;
        public bool WriteDescriptor(BluetoothGattDescriptor descriptor) => false;
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic) => false;
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, [Runtime.GeneratedEnum] GattStatus status, [Runtime.GeneratedEnum] ProfileState newState) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, [Runtime.GeneratedEnum] GattStatus status) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [Runtime.GeneratedEnum] GattStatus status) { }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        public Java.Util.UUID Uuid { get; set; }
        public GattServiceType Type { get; set; }
        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private byte[] _value;
        private readonly List<BluetoothGattDescriptor> _descriptors = new List<BluetoothGattDescriptor>();
        public Java.Util.UUID Uuid { get; set; }
        public GattProperty Properties { get; set; }
        public BluetoothGattDescriptor GetDescriptor(Java.Util.UUID uuid) => _descriptors.Find(d => Equals(d.Uuid, uuid));
        public bool SetValue(byte[] value) { _value = value; return true; }
        public byte[] GetValue() => _value;
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static IList<byte> EnableNotificationValue { get; } = new byte[] { 0x01, 0x00 };
        public static IList<byte> EnableIndicationValue { get; } = new byte[] { 0x02, 0x00 };
        public static IList<byte> DisableNotificationValue { get; } = new byte[] { 0x00, 0x00 };
        private byte[] _value;
        public Java.Util.UUID Uuid { get; set; }
        public bool SetValue(byte[] value) { _value = value; return true; }
    }
}

namespace Android.Bluetooth.LE
{
    /// <summary>No radio is here: a scan finds nothing.</summary>
    public class BluetoothLeScanner : Java.Lang.Object
    {
        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback) { }
        public void StopScan(ScanCallback callback) { }
    }

    public enum ScanCallbackType { AllMatches = 1, FirstMatch = 2, MatchLost = 4 }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult([Runtime.GeneratedEnum] ScanCallbackType callbackType, ScanResult result) { }
    }

    public class ScanResult : Java.Lang.Object
    {
        public BluetoothDevice Device { get; set; }
        public int Rssi { get; set; }
        public ScanRecord ScanRecord { get; set; }
    }

    public class ScanRecord : Java.Lang.Object
    {
        private readonly byte[] _bytes;
        public ScanRecord(byte[] bytes) { _bytes = bytes; }
        public byte[] GetBytes() => _bytes;
    }

    public class ScanFilter : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetServiceUuid(OS.ParcelUuid serviceUuid) => this;
            public ScanFilter Build() => new ScanFilter();
        }
    }

    public class ScanSettings : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public ScanSettings Build() => new ScanSettings();
        }
    }
}

namespace Android.OS
{
    public class ParcelUuid : Java.Lang.Object
    {
        private ParcelUuid(Java.Util.UUID uuid) { Uuid = uuid; }
        public Java.Util.UUID Uuid { get; }
        public static ParcelUuid FromString(string uuid) => new ParcelUuid(Java.Util.UUID.FromString(uuid));
    }
}

namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
        private readonly Guid _value;
        private UUID(Guid value) { _value = value; }
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
        public override string ToString() => _value.ToString();
        public override bool Equals(object obj) => obj is UUID other && other._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }
}

namespace Android.Appwidget
{
    /// <summary>The host's home screen: no widget is listed on it; the one being placed has plain provider info.</summary>
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ExtraAppwidgetId = "appWidgetId";
        private static readonly AppWidgetManager Instance = new AppWidgetManager();
        public static AppWidgetManager GetInstance(Context context) => Instance;
        public IList<AppWidgetProviderInfo> GetInstalledProvidersForPackage(string packageName, Android.OS.UserHandle profile) => new List<AppWidgetProviderInfo>();
        public int[] GetAppWidgetIds(ComponentName provider) => Array.Empty<int>();
        public AppWidgetProviderInfo GetAppWidgetInfo(int appWidgetId) => new AppWidgetProviderInfo();
        public void UpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views) { }
        public void PartiallyUpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views) { }
    }

    public class AppWidgetProviderInfo : Java.Lang.Object
    {
        public ComponentName Provider { get; set; }
        public int InitialLayout { get; set; }
    }

    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent) { }
        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
        public virtual void OnDeleted(Context context, int[] appWidgetIds) { }
        public virtual void OnDisabled(Context context) { }
    }
}

namespace Android.Gms.Common
{
    public enum ConnectionResult { Success = 0, ServiceMissing = 1 }

    /// <summary>The host has no Play services.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public ConnectionResult IsGooglePlayServicesAvailable(Context context) => ConnectionResult.ServiceMissing;
        public bool IsUserResolvableError(ConnectionResult errorCode) => false;
        public string GetErrorString(ConnectionResult errorCode) => errorCode.ToString();
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>The platform's HTTP handler: here the managed one.</summary>
    public class AndroidClientHandler : HttpClientHandler { }
}

namespace Android.Media
{
    public class AudioAttributes : Java.Lang.Object { }
}

// The apps import these namespaces without calling anything in them.
namespace Android.Icu.Text { internal static class NamespaceMarker { } }
namespace Android.Service.Media { internal static class NamespaceMarker { } }
namespace Android.Text.Style { internal static class NamespaceMarker { } }
namespace Android.Text.Util { internal static class NamespaceMarker { } }
