using System.Collections.Concurrent;
using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using SAL.DynamicStorage;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Android.Platform;
using Torvitec.App.Core.Navigation;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Extensions;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models.Persistance;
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
    private static readonly Lazy<ApplianceListActivity> Started = new(Start);
    private static readonly ConcurrentQueue<IMvxViewModel> Shown = new();
    /// <summary>
    /// The permissions disclosure the app showed at its first start.
    /// </summary>
    public static Activity FirstStartDisclosure { get; private set; }
    /// <summary>
    /// The release notes the app showed after it.
    /// </summary>
    public static Activity FirstStartNotes { get; private set; }
    private static readonly ConcurrentDictionary<string, Lazy<Task<IAppliance>>> Added = new();
    private static WebApplication _backend;
    private static ApplianceListActivity _launcher;

    /// <summary>
    /// The view model of the list page at the bottom: the launcher's, or the one that opened when
    /// the app was reopened.
    /// </summary>
    public static ApplianceListViewModel ApplianceList
    {
        get
        {
            _ = Started.Value;
            return (ApplianceListViewModel)_launcher.ViewModel;
        }
    }

    public static T Resolve<T>() where T : class
    {
        _ = Started.Value;
        return Mvx.IoCProvider.Resolve<T>();
    }

    /// <summary>
    /// The appliance of the mock silent drive, added once.
    /// </summary>
    public static Task<IAppliance> Appliance => ApplianceOf(MockCodes.BestCaseSilentdrive2);

    /// <summary>
    /// The appliance of a mock code, added once.
    /// </summary>
    public static Task<IAppliance> ApplianceOf(string code) => Added.GetOrAdd(code, c => new(() => AddAppliance(c))).Value;

    /// <summary>
    /// The web backend stand-in, its logins lasting two seconds.
    /// </summary>
    public static BackendStore Backend
    {
        get
        {
            _ = Started.Value;
            return _backend.Services.GetRequiredService<BackendStore>();
        }
    }

    private static ApplianceListActivity Start()
    {
        // One backend stand-in on this machine for the run; the app's backend setting points at it.
        _backend = global::Backend.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--AccessTokenLifetime", "00:00:02", "--InAppMessages", Path.Combine(AppContext.BaseDirectory, "InAppMessages.json") });
        _backend.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable(ApplicationConfiguration.BackendUrlSetting, _backend.Urls.First() + "/");

        var instrumentation = new Instrumentation();
        var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        // A freshly installed app: no files (appliances, keys), preferences or grants of an earlier run.
        Directory.GetParent(app.FilesDir.AbsolutePath).Delete(true);
        instrumentation.CallApplicationOnCreate(app);
        Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidNavigate += (_, e) =>
        {
            Shown.Enqueue(e.ViewModel);
            if (e.ViewModel is Torvitec.App.Core.ViewModels.ProminentPermissionDisclosureViewModel)
                FirstStartDisclosure ??= Platform.CurrentActivity;
            if (e.ViewModel is CustomAlertViewModel)
                FirstStartNotes ??= Platform.CurrentActivity;
        };

        _launcher = new ApplianceListActivity();
        instrumentation.CallActivityOnCreate(_launcher, null);
        AnswerFirstStart().GetAwaiter().GetResult();
        return _launcher;
    }

    /// <summary>
    /// The user of the fresh phone allows each permission the disclosure asks for, then confirms
    /// the release notes, if they show.
    /// </summary>
    private static async Task AnswerFirstStart()
    {
        await Until(() => FirstStartDisclosure != null, "the permissions disclosure shows");
        var disclosure = FirstStartDisclosure;
        var asking = disclosure.FindViewById<TextView>(Resource.Id.TextViewTitle);
        while (!disclosure.IsFinishing)
        {
            var permission = asking.Text;
            new Handler(Looper.MainLooper).Post(() => disclosure.FindViewById<Button>(Resource.Id.GrantPermissionButton).PerformClick());
            await Until(() => asking.Text != permission || disclosure.IsFinishing, "the disclosure asks the next permission");
        }

        for (var attempt = 0; attempt < 200 && FirstStartNotes == null; attempt++)
            await Task.Delay(50);
        if (FirstStartNotes == null)
            return;
        new Handler(Looper.MainLooper).Post(() => FirstStartNotes.FindViewById<Button>(Resource.Id.dialog_button_cancel).PerformClick());
        await Until(() => Platform.CurrentActivity == _launcher, "the notes close");
    }

    /// <summary>
    /// The user leaves the app (back to its list, then Back there: no page is open, Android keeps
    /// the process) and opens it again as the action does; the list page that opens is the list
    /// from then on. The list page left is never disposed.
    /// </summary>
    public static async Task LeaveAndReopen(Action open)
    {
        await Resolve<IMvxNavigationService>().ChangePresentation(new MvxPopToRootPresentationHint());
        await Until(() => Platform.CurrentActivity == _launcher, "the list is on top");
        new Handler(Looper.MainLooper).Post(() => _launcher.OnBackPressed());
        await Until(() => NavigationLifecycle.NavigationBackstack.Count == 0, "no page is open");
        open();
        await Until(() => NavigationLifecycle.NavigationBackstack.OfType<ApplianceListActivity>().Any(list => list.ViewModel != null), "the list opens");
        _launcher = NavigationLifecycle.NavigationBackstack.OfType<ApplianceListActivity>().Single();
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

    /// <summary>
    /// Waits until the condition holds, read on the main thread as the user sees the pages.
    /// </summary>
    public static async Task Until(Func<bool> condition, string what)
    {
        Task<bool> Holds()
        {
            var read = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                try { read.SetResult(condition()); }
                // The app changes some lists on other threads: read while one changed, not yet.
                catch (InvalidOperationException) { read.SetResult(false); }
                catch (Exception e) { read.SetException(e); }
            });
            return read.Task;
        }

        for (var attempt = 0; attempt < 200 && !await Holds(); attempt++)
            await Task.Delay(50);
        Assert.True(await Holds(), what);
    }

    /// <summary>
    /// Adds an appliance the way a scanned code does: the scanner hands the code to the teaching
    /// page, which teaches the device and stores the appliance under its default name.
    /// </summary>
    public static async Task<IAppliance> AddAppliance(string code)
    {
        var appliances = Resolve<IAppliancesService>();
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
        => await OpenTab<Torvitec.BleApp.Core.ViewModels.TabOverview.ApplianceDetailViewModel>(await Appliance);

    /// <summary>
    /// A tab of the tab overview that tapping the appliance's list entry shows.
    /// </summary>
    public static async Task<T> OpenTab<T>(IAppliance appliance) where T : class, IMvxViewModel
    {
        var item = await ListItemOf(appliance);
        item.ShowItemDetailsCommand.Execute(null);
        return await NextShown<T>();
    }

    /// <summary>
    /// The user's answers to the dialogs the app asks while the action runs, one line each.
    /// </summary>
    public static async Task Answering(string answers, Func<Task> action)
    {
        var input = Console.In;
        Console.SetIn(new StringReader(answers));
        try
        {
            await action();
        }
        finally
        {
            Console.SetIn(input);
        }
    }

    /// <summary>
    /// What the app's dialogs show while the action runs (the action may read it as it goes).
    /// </summary>
    public static async Task<string> Printed(Func<StringWriter, Task> action)
    {
        var dialogs = new StringWriter();
        var console = Console.Out;
        Console.SetOut(dialogs);
        try
        {
            await action(dialogs);
        }
        finally
        {
            Console.SetOut(console);
        }
        return dialogs.ToString();
    }

    /// <summary>
    /// How often the app has counted a channel run.
    /// </summary>
    public static int ChannelExecutions()
        => Resolve<IDynamicStorageManager<PersistableCommonData>>().Get().FirstOrDefault()?.ChannelExecutedCounter ?? 0;

    /// <summary>
    /// The rows of the list with that id on the page of the view model (the launcher, the current
    /// activity or a fragment of it, a tab's once the user taps the tab), once it shows each of its
    /// items (and a row that is showing, if asked).
    /// </summary>
    public static async Task<List<RecyclerView.ViewHolder>> Rows(IMvxViewModel page, int listId, Func<IMvxRecyclerViewHolder, bool> showing = null)
    {
        var current = (FragmentActivity)(page == ApplianceList ? _launcher : Platform.CurrentActivity);
        Android.Views.View FragmentView() => current.SupportFragmentManager.Fragments.FirstOrDefault(f => (f as IMvxView)?.ViewModel == page)?.View;
        ViewPager tabs = null;
        await Until(() => (tabs = current.FindViewById<ViewPager>(Resource.Id.pager)) != null, "the page shows");
        var tab = (tabs?.Adapter as MvxCachingFragmentStatePagerAdapter)?.FragmentsInfo.FindIndex(info => info.GetViewModel() == page) ?? -1;
        if (tab >= 0)
        {
            // The user taps the page's tab.
            new Handler(Looper.MainLooper).Post(() => tabs.CurrentItem = tab);
            await Until(() => FragmentView() != null, "the tab shows its page");
        }
        MvxRecyclerView list = null;
        await Until(() => (list = FragmentView()?.FindViewById<MvxRecyclerView>(listId) ?? current.FindViewById<MvxRecyclerView>(listId)) != null, "the page has the list");
        return await Rows(list, showing);
    }

    /// <summary>
    /// The list's rows once it shows each of its items (and a row that is showing, if asked).
    /// </summary>
    public static async Task<List<RecyclerView.ViewHolder>> Rows(RecyclerView list, Func<IMvxRecyclerViewHolder, bool> showing = null)
    {
        List<RecyclerView.ViewHolder> Shown()
        {
            var adapter = (MvxRecyclerAdapter)list.GetAdapter();
            var rows = Enumerable.Range(0, adapter.ItemCount).Select(list.FindViewHolderForAdapterPosition).ToList();
            return rows.Count > 0 && Enumerable.Range(0, rows.Count).All(i => (rows[i] as IMvxRecyclerViewHolder)?.DataContext == adapter.GetItem(i))
                && (showing == null || rows.Cast<IMvxRecyclerViewHolder>().Any(showing)) ? rows : null;
        }

        List<RecyclerView.ViewHolder> rows = null;
        await Until(() => (rows = Shown()) != null, "the list shows its rows");
        return rows;
    }

    public static async Task<ApplianceItemViewModel> ListItemOf(IAppliance appliance)
    {
        await Until(() => ApplianceList.Appliances.Any(i => i.Appliance.DeviceId == appliance.DeviceId), "the list shows the appliance");
        return ApplianceList.Appliances.Single(i => i.Appliance.DeviceId == appliance.DeviceId);
    }
}
