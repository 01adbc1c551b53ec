using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Threading;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Loading;
using UTIL.DependencyService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlueControl.Tests;

/// <summary>
/// Does the Android part's share of the start while that part does not build: what its setup
/// registers (the container itself, the platform services), a phone without Bluetooth LE, and a
/// presenter that keeps the shown view models in a stack. The app's own setup, Application and
/// app start then run as on the phone.
/// </summary>
internal sealed class BlueControlTestHost : MvxSetup
{
    public static BlueControlTestHost Start()
    {
        MvxSingleton.ClearAllSingletons();
        try { DependencyService.Register<ICentralAdapter, NoBleCentralAdapter>(true); }
        catch (UnauthorizedAccessException) { }

        var host = new BlueControlTestHost();
        host.InitializePrimary();
        host.InitializeSecondary();
        Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
        return host;
    }

    public TestPresenter Presenter { get; } = new TestPresenter();

    public IMvxIoCProvider IoC => Mvx.IoCProvider;

    protected override IMvxApplication CreateApp() => new Torvitec.BlueControl.Core.Application();

    protected override IMvxViewPresenter CreateViewPresenter() => Presenter;

    protected override IMvxIoCProvider CreateIocProvider()
    {
        var ioc = base.CreateIocProvider();
        ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
        return ioc;
    }

    protected override void InitializeFirstChance(IMvxIoCProvider ioc)
    {
        ioc.LazyConstructAndRegisterSingleton<IPlatformTaskFactory, ObservablePlatformTaskFactory>();
        ioc.RegisterSingleton<IPathProvider>(new TempPathProvider());
        ioc.RegisterSingleton<IVibrationService>(new NoVibration());
        ioc.RegisterSingleton<IMvxLanguageBinder>(new KeyLanguageBinder());
        ioc.RegisterSingleton<IEssentialsDeviceInfoService>(new TestDeviceInfo());
        base.InitializeFirstChance(ioc);
    }

    private sealed class TestDeviceInfo : EssentialsDeviceInfoService
    {
        protected override string UniqueId => "test-phone";
    }

    protected override void InitializeLastChance(IMvxIoCProvider ioc)
    {
        ioc.RegisterSingleton<IPlatformSettingsService>(new NoPlatformSettings());
        ioc.RegisterSingleton<IBluetoothLowEnergyAvailabilityService>(new NoBluetooth());
        base.InitializeLastChance(ioc);
    }

    /// <summary>
    /// The service engineer's way to a device: the role (a test's own grant; the password check
    /// stays), the scanner, and the scanned code.
    /// </summary>
    public async Task ScanAsServiceAsync(string code)
    {
        await IoC.Resolve<IAuthorizationService>().CurrentContext.Grant(Role.Service);
        await (await WaitFor<SelectRoleViewModel>()).ProceedAsServiceEngineerCommand.ExecuteAsync();
        var scanner = await WaitFor<ScanDataCodeAndConnectViewModel>();
        _ = scanner.ScanResultCommand.ExecuteAsync(DataCodeScanResult.FromQrCode(code));
    }

    /// <summary>
    /// Makes a content page visible, as its view does, and waits until it has loaded.
    /// </summary>
    public static async Task ShowAndLoad(ContentLoadingViewModel<IConnectionAwareContext> page)
    {
        page.OnViewVisibleChanged(true);
        for (var until = DateTime.UtcNow.AddSeconds(20); !page.State.IsLoaded && DateTime.UtcNow < until;)
            await Task.Delay(20);
        Assert.True(page.State.IsLoaded);
    }

    /// <summary>
    /// Waits until the top view model is of type T, as a person waits for a page.
    /// </summary>
    public async Task<T> WaitFor<T>(int seconds = 20) where T : class, IMvxViewModel
    {
        for (var until = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < until;)
        {
            if (Presenter.Top is T top)
                return top;
            await Task.Delay(20);
        }
        throw new TimeoutException($"{typeof(T).Name} was not shown; top is {Presenter.Top?.GetType().Name ?? "nothing"}");
    }

    /// <summary>
    /// Shows each view model as a page (created, appearing, appeared); closing and popping
    /// remove pages.
    /// </summary>
    internal sealed class TestPresenter : MvxViewPresenter
    {
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();

        public IMvxViewModel Top { get { lock (_stack) return _stack.LastOrDefault(); } }

        public override Task<bool> Show(MvxViewModelRequest request)
        {
            var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
            lock (_stack) _stack.Add(viewModel);
            viewModel.ViewCreated();
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            return Task.FromResult(true);
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            lock (_stack) _stack.Remove(viewModel);
            return Task.FromResult(true);
        }

        public override Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is not MvxPopPresentationHint pop)
                return base.ChangePresentation(hint);
            lock (_stack)
                while (_stack.Count > 0 && !pop.ViewModelToPopTo.IsInstanceOfType(_stack[^1]))
                    _stack.RemoveAt(_stack.Count - 1);
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Texts as the Android host without string resources gives them: the key.
    /// </summary>
    private sealed class KeyLanguageBinder : IMvxLanguageBinder
    {
        public string GetText(string entryKey) => entryKey;
        public string GetText(string entryKey, params object[] args) => entryKey + ":" + string.Join(",", args);
    }

    private sealed class NoVibration : IVibrationService
    {
        public bool CanVibrate => false;
        public Task VibrateAsync(VibrationIntent intent) => Task.CompletedTask;
    }

    private sealed class NoPlatformSettings : IPlatformSettingsService
    {
        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service) => Task.FromResult(false);
    }

    private sealed class NoBluetooth : IBluetoothLowEnergyAvailabilityService
    {
        public event EventHandler StateChanged { add { } remove { } }
        public bool IsAvailable => false;
        public bool IsEnabled => false;
        public bool RequiresLocationServices => false;
        public bool BluetoothPermissionsGranted => true;
    }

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
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bluecontrol-tests-" + Guid.NewGuid().ToString("N"))).FullName;

        public string DatabaseStorageDirectory => _root;
        public string LibraryDatabaseStoragePath => Path.Combine(_root, "library.sqlite3");
        public string ApplicationDatabaseStoragePath => Path.Combine(_root, "app.sqlite3");
        public string LogPath => Path.Combine(_root, "log");
        public string ReleaseNotesStoragePath => Path.Combine(_root, "releasenotes");
        public string EventDbStoragePath => Path.Combine(_root, "events.sqlite3");
        public string InAppMessagesStoragePath => Path.Combine(_root, "inappmessages");
        public string WearableCommunicationDirectory => Path.Combine(_root, "wearable");
    }
}
