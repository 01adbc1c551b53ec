/*
 * Shared base for appliance fragments whose toolbar acts as a close button. It finds the toolbar,
 * styles its navigation icon as a close indicator during binding, and turns navigation clicks into
 * the view model's close command. The click subscription is weak and is added to Disposables, so
 * it ends along with the fragment's other subscriptions. Subclasses depend on Toolbar being
 * assigned by UpdateViewReferences before OnViewCreated and CreateBindings use it.
 */
using System;
using Acr.UserDialogs;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Fragments;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Android.Extensions;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core;
using MvvmCross.Platforms.Android.WeakSubscription;
using MvvmCross.ViewModels;

using AndroidX.AppCompat.Widget;
using Torvitec.Core.Input;

namespace Torvitec.BleApp.Android.Fragments;

public abstract class ApplianceBaseFragment<TViewModel>
    : BaseFragment<TViewModel>
    where TViewModel : class, IHasCloseCommand, IMvxViewModel
{
    private IDisposable? _toolbarNavigationClickSubscription;

    protected MaterialToolbar? Toolbar { get; set; }

    protected ApplianceBaseFragment()
    {
    }

    protected ApplianceBaseFragment(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    protected override void UpdateViewReferences()
    {
        base.UpdateViewReferences();

        Toolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbarContainer);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Runs after base.OnViewCreated. Toolbar must already be assigned by then, because a null
        // Toolbar throws a NullReferenceException here.
        SubscribeToolbarNavigationClick();
    }

    protected override void CreateBindings()
    {
        base.CreateBindings();

        Toolbar!.SetUpAsCloseIndicator(Context!);
    }

    private void SubscribeToolbarNavigationClick()
    {
        const string nameNavigationClicked = "NavigationClick";

        _toolbarNavigationClickSubscription = Toolbar!.WeakSubscribe<MaterialToolbar, Toolbar.NavigationClickEventArgs>(nameNavigationClicked, OnToolbarNavigationClick);
        Disposables.Add(_toolbarNavigationClickSubscription);
    }

    private void OnToolbarNavigationClick(object? sender, Toolbar.NavigationClickEventArgs args)
    {
        // The pattern match also covers a null ViewModel, in which case a navigation click does
        // nothing.
        if (ViewModel is not IHasCloseCommand vm)
            return;

        vm.CloseCommand.Dispatch(null);
    }
}
