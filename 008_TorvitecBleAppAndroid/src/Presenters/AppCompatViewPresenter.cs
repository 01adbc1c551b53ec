/*
 * Presenter for AppCompat activities. It closes an activity by finding the living one bound to a
 * view model, and handles two pop-to-root hints by relaunching the launcher activity with
 * ClearTop. The plain hint keeps other activities. The clear-stack hint first finishes every
 * living activity when no launcher instance is alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Torvitec.App.Android.Presenters;
using Torvitec.BleApp.Core.Presenters.Hints;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Torvitec.BleApp.Android.Presenters;

/// <summary>
/// Tailored presenter to use with <see cref="AppCompatActivity" />.
/// </summary>
public class AppCompatViewPresenter : AndroidViewPresenter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AppCompatViewPresenter" /> class.
    /// </summary>
    /// <param name="androidViewAssemblies">The android view assemblies.</param>
    public AppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        : base(androidViewAssemblies)
    {
        AddPresentationHintHandler<MvxPopToRootPresentationHint>(PopToRoot);
        AddPresentationHintHandler<PopToRootOrClearStackPresentationHint>(PopToRootOrClearStack);
    }

    protected override Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
    {
        // == on interface types compares references, so only an activity holding this exact
        // view-model instance matches. Only the first match is finished, and when none matches the
        // base implementation decides.
        foreach (var activity in MainApplication.LivingActivities)
        {
            if (activity is IMvxView mvxView && mvxView.ViewModel == viewModel)
            {
                activity.Finish();
                return Task.FromResult(true);
            }
        }

        return base.CloseActivity(viewModel, attribute);
    }

    private Task<bool> PopToRoot(MvxPopToRootPresentationHint hint)
    {
        return PopToRoot(false);
    }

    private Task<bool> PopToRootOrClearStack(PopToRootOrClearStackPresentationHint hint)
    {
        return PopToRoot(true);
    }

    private Task<bool> PopToRoot(bool clearStack)
    {
        var current = CurrentActivity!;
        Type targetType = MainApplication.LauncherActivityType!;
        var livingActivities = MainApplication.LivingActivities;
        // With living [Main, Detail] and Main as the launcher, nothing is finished here, and
        // ClearTop closes the activities above Main. With no Main alive and clearStack true, every
        // living activity is finished and a new launcher starts.
        var any = livingActivities.Any(activity => activity.GetType() == targetType);
        if (!any)
        {
            if (clearStack)
                livingActivities.Each(activity => activity.Finish());
        }

        var intent = new Intent(current, targetType);
        intent.AddFlags(ActivityFlags.ClearTop);
        current.StartActivity(intent);
        return Task.FromResult(true);
    }
}
