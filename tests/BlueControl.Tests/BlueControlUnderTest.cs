using Android.App;
using Android.Runtime;
using Android.Widget;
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
internal sealed class BlueControlUnderTest
{
    private static readonly Instrumentation Phone = new Instrumentation();
    private static readonly Lazy<BlueControlUnderTest> Started = new(() =>
    {
        var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        // A freshly installed app: no files, preferences or grants of an earlier run.
        Directory.GetParent(app.FilesDir.AbsolutePath).Delete(true);
        Phone.CallApplicationOnCreate(app);
        Phone.CallActivityOnCreate(new SelectRoleActivity(), null);
        return new BlueControlUnderTest();
    });

    public static BlueControlUnderTest Start()
    {
        var host = Started.Value;
        host.BackToRoleSelection().GetAwaiter().GetResult();
        host.IoC.Resolve<IAuthorizationService>().CurrentContext.Revoke(Role.Service).GetAwaiter().GetResult();
        return host;
    }

    public IMvxIoCProvider IoC => Mvx.IoCProvider;

    /// <summary>
    /// The view model of the activity the app shows on top.
    /// </summary>
    private IMvxViewModel Top
    {
        get
        {
            IMvxViewModel top = null;
            Phone.RunOnMainSync(() => top = (NavigationLifecycle.GetTopActivity() as IMvxView)?.ViewModel);
            return top;
        }
    }

    /// <summary>
    /// The text the page on top shows in the view with that id.
    /// </summary>
    public string TextOn(int viewId)
    {
        string text = null;
        Phone.RunOnMainSync(() => text = NavigationLifecycle.GetTopActivity().FindViewById<TextView>(viewId).Text);
        return text;
    }

    /// <summary>
    /// Presses Back on the page on top, as the phone's Back button does.
    /// </summary>
    public void Back() => Phone.RunOnMainSync(() => NavigationLifecycle.GetTopActivity().OnBackPressed());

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

        // The pages closed last end a moment after the role page shows; its buttons answer then.
        var roles = Assert.IsType<SelectRoleViewModel>(Top);
        await Until(() => roles.ProceedAsServiceEngineerCommand.CanExecute() && roles.ProceedAsOperatorCommand.CanExecute(), "the role buttons answer");
    }

    /// <summary>
    /// Waits until the condition holds, as a person waits for a page to answer.
    /// </summary>
    public static async Task Until(Func<bool> condition, string what)
    {
        for (var until = DateTime.UtcNow.AddSeconds(20); !condition() && DateTime.UtcNow < until;)
            await Task.Delay(20);
        Assert.True(condition(), what);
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
        await Until(() => page.State.IsLoaded, "the page loads");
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
