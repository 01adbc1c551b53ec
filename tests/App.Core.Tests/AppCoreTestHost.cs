using System;
using System.IO;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using MvvmCross;
using MvvmCross.IoC;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Setups;
using UTIL.DependencyService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Core.Tests;

/// <summary>
/// The part of an app's start the device jobs rest on: the IoC container with the platform
/// services, the library's Bluetooth adapter, and the component setup that registers the device
/// explorer. Set up once per process, as an app does.
/// </summary>
internal static class AppCoreTestHost
{
    private static readonly Lazy<IMvxIoCProvider> Host = new Lazy<IMvxIoCProvider>(Start);

    public static IMvxIoCProvider IoC => Host.Value;

    private static IMvxIoCProvider Start()
    {
        try { DependencyService.Register<ICentralAdapter, NoBleCentralAdapter>(true); }
        catch (UnauthorizedAccessException) { }

        var ioc = MvxIoCProvider.Initialize();
        ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
        ioc.RegisterSingleton<IPathProvider>(new TempPathProvider());
        ioc.RegisterSingleton<IEssentialsDeviceInfoService>(new TestDeviceInfo());
        new BlueConnectLibrarySetup().Initialize(ioc);
        return ioc;
    }

    /// <summary>
    /// A phone without Bluetooth LE: scans find nothing.
    /// </summary>
    private sealed class NoBleCentralAdapter : ICentralAdapter
    {
        public event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceFailedToConnect = delegate { };
        public event EventHandler OnScanTimeoutElapsed = delegate { };
        public void StartScanningForDevices(params string[] serviceUuids) { }
        public void StopScanningForDevices() { }
        public void ConnectToDevice(HAL.BluetoothLE.IDevice device) => OnDeviceFailedToConnect(this, new DeviceConnectionEventArgs(device));
        public void DisconnectDevice(HAL.BluetoothLE.IDevice device) { }
    }

    private sealed class TempPathProvider : IPathProvider
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-core-tests-" + Guid.NewGuid().ToString("N"))).FullName;

        public string DatabaseStorageDirectory => _root;
        public string LibraryDatabaseStoragePath => Path.Combine(_root, "library.sqlite3");
        public string ApplicationDatabaseStoragePath => Path.Combine(_root, "app.sqlite3");
        public string LogPath => Path.Combine(_root, "log");
        public string ReleaseNotesStoragePath => Path.Combine(_root, "release-notes.db");
        public string EventDbStoragePath => Path.Combine(_root, "events.db");
        public string InAppMessagesStoragePath => Path.Combine(_root, "inapp-messages.sqlite3");
        public string WearableCommunicationDirectory => _root;
    }

    private sealed class TestDeviceInfo : EssentialsDeviceInfoService
    {
        protected override string UniqueId => "app-core-tests-phone";
    }
}
