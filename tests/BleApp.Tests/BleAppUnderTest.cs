using System.Collections.Concurrent;
using Android.App;
using Android.Runtime;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

/// <summary>
/// The app as Android starts it (the application, then the launcher), once per test run, and the
/// view models it shows as its pages are navigated to.
/// </summary>
internal static class BleAppUnderTest
{
    private static readonly Lazy<ApplianceListViewModel> Started = new(Start);
    private static readonly ConcurrentQueue<IMvxViewModel> Shown = new();
    private static readonly Lazy<Task<IAppliance>> Added = new(() => AddAppliance());
    private static readonly Lazy<Task<Uri>> BackendStarted = new(StartBackend);

    public static ApplianceListViewModel ApplianceList => Started.Value;

    public static T Resolve<T>() where T : class
    {
        _ = Started.Value;
        return Mvx.IoCProvider.Resolve<T>();
    }

    /// <summary>
    /// The appliance of the mock silent drive, added once.
    /// </summary>
    public static Task<IAppliance> Appliance => Added.Value;

    private static ApplianceListViewModel Start()
    {
        var instrumentation = new Instrumentation();
        instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
        Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidNavigate += (_, e) => Shown.Enqueue(e.ViewModel);

        var launcher = new ApplianceListActivity();
        instrumentation.CallActivityOnCreate(launcher, null);
        return (ApplianceListViewModel)launcher.ViewModel;
    }

    /// <summary>
    /// The next page of that type the app shows.
    /// </summary>
    public static async Task<T> NextShown<T>() where T : class, IMvxViewModel
    {
        for (var attempt = 0; attempt < 200; attempt++)
        {
            while (Shown.TryDequeue(out var viewModel))
                if (viewModel is T wanted)
                    return wanted;
            await Task.Delay(50);
        }

        throw new TimeoutException($"The app showed no {typeof(T).Name}");
    }

    public static async Task Until(Func<bool> condition, string what)
    {
        for (var attempt = 0; attempt < 200 && !condition(); attempt++)
            await Task.Delay(50);
        Assert.True(condition(), what);
    }

    /// <summary>
    /// Adds an appliance the way a scanned code does: the scanner hands the code to the teaching
    /// page, which teaches the device and stores the appliance under its default name.
    /// </summary>
    private static async Task<IAppliance> AddAppliance(string code = MockCodes.BestCaseSilentdrive2)
    {
        // The host stand-in keeps the app's files between runs: start without appliances.
        var appliances = Resolve<IAppliancesService>();
        await appliances.FetchKnownDevicesAsync();
        foreach (var known in appliances.KnownDevices.ToList())
            await appliances.DeleteKnownDeviceAsync(known);
        var before = appliances.KnownDevices.Select(a => a.DeviceId).ToList();
        await Resolve<IMvxExtendedNavigationService>().Navigate<TeachingViewModel, QRCodeParameter>(new QRCodeParameter(code));
        var teaching = await NextShown<TeachingViewModel>();
        await Until(() => teaching.IsNamingDevice || teaching.IsTeachFailure, "teaching ends");
        Assert.Null(teaching.FailureMessage);
        return appliances.KnownDevices.Single(a => !before.Contains(a.DeviceId));
    }

    /// <summary>
    /// The key page of the appliance, as tapping its list entry shows it within the tab overview.
    /// </summary>
    public static async Task<Torvitec.BleApp.Core.ViewModels.TabOverview.ApplianceDetailViewModel> OpenApplianceDetail()
    {
        var item = await ListItemOf(await Appliance);
        item.ShowItemDetailsCommand.Execute(null);
        return await NextShown<Torvitec.BleApp.Core.ViewModels.TabOverview.ApplianceDetailViewModel>();
    }

    public static async Task<ApplianceItemViewModel> ListItemOf(IAppliance appliance)
    {
        await Until(() => ApplianceList.Appliances.Any(i => i.Appliance.DeviceId == appliance.DeviceId), "the list shows the appliance");
        return ApplianceList.Appliances.Single(i => i.Appliance.DeviceId == appliance.DeviceId);
    }

    /// <summary>
    /// The web backend stand-in on this machine, its logins lasting two seconds, and the app's
    /// backend setting pointing at it.
    /// </summary>
    public static async Task<Uri> Backend()
    {
        var url = await BackendStarted.Value;
        Resolve<IApplicationConfiguration>().BackendApiBaseUrl = url;
        return url;
    }

    private static async Task<Uri> StartBackend()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var url = new Uri($"http://127.0.0.1:{port}/");
        await global::Backend.Program.Build(new[] { "--urls", url.AbsoluteUri, "--AccessTokenLifetime", "00:00:02" }).StartAsync();
        return url;
    }
}
