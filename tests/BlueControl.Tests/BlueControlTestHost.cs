using Android.App;
using Android.Runtime;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Torvitec.App.Android.Platform;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.BlueControl.Android;
using Torvitec.BlueControl.Android.Activities;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Loading;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlueControl.Tests;

/// <summary>
/// The app as Android starts it (the application, then the launcher), once per test run. Each
/// test starts on the role page: the pages a test left open are closed with Back, as a user
/// closes them, answering their questions with yes, and a role a test granted is revoked.
/// </summary>
internal sealed class BlueControlTestHost
{
    private static readonly Instrumentation Android = new Instrumentation();
    private static readonly Lazy<BlueControlTestHost> Started = new(() =>
    {
        Android.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
        Android.CallActivityOnCreate(new SelectRoleActivity(), null);
        return new BlueControlTestHost();
    });

    public static BlueControlTestHost Start()
    {
        var host = Started.Value;
        host.BackToRoleSelection().GetAwaiter().GetResult();
        host.IoC.Resolve<IAuthorizationService>().CurrentContext.Revoke(Role.Service).GetAwaiter().GetResult();
        return host;
    }

    public IMvxIoCProvider IoC => Mvx.IoCProvider;

    /// <summary>
    /// The tests read the page on top as host.Presenter.Top.
    /// </summary>
    public BlueControlTestHost Presenter => this;

    /// <summary>
    /// The view model of the activity the app shows on top.
    /// </summary>
    public IMvxViewModel Top
    {
        get
        {
            IMvxViewModel top = null;
            Android.RunOnMainSync(() => top = (NavigationLifecycle.GetTopActivity() as IMvxView)?.ViewModel);
            return top;
        }
    }

    /// <summary>
    /// Presses Back on the page on top, as the phone's Back button does.
    /// </summary>
    public void Back() => Android.RunOnMainSync(() => NavigationLifecycle.GetTopActivity().OnBackPressed());

    private async Task BackToRoleSelection()
    {
        var answers = Console.In;
        Console.SetIn(new StringReader(string.Concat(Enumerable.Repeat("yes\n", 20))));
        try
        {
            for (var presses = 0; presses < 20 && Top is not SelectRoleViewModel; presses++)
            {
                var page = Top;
                Back();
                for (var until = DateTime.UtcNow.AddSeconds(10); Top == page && DateTime.UtcNow < until;)
                    await Task.Delay(20);
            }
        }
        finally
        {
            Console.SetIn(answers);
        }
        // A role button whose last tap is still under way (its page just closed) comes back a
        // moment later, as a person waits for it.
        var roles = Assert.IsType<SelectRoleViewModel>(Top);
        for (var until = DateTime.UtcNow.AddSeconds(10); !(roles.ProceedAsServiceEngineerCommand.CanExecute() && roles.ProceedAsOperatorCommand.CanExecute()) && DateTime.UtcNow < until;)
            await Task.Delay(20);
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
    /// Waits until the page on top is of type T, as a person waits for a page.
    /// </summary>
    public async Task<T> WaitFor<T>(int seconds = 20) where T : class, IMvxViewModel
    {
        for (var until = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < until;)
        {
            if (Top is T top)
                return top;
            await Task.Delay(20);
        }
        throw new TimeoutException($"{typeof(T).Name} was not shown; top is {Top?.GetType().Name ?? "nothing"}");
    }
}
