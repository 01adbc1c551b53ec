/*
 * Shows an appliance's keys in a recycler list with a header, along with a toolbar menu for
 * deleting the appliance or opening support. A floating action button unfolds into admin, user and
 * one-time key buttons. CreateBindings wires the adapter, the click listeners and the view-model
 * bindings, then inflates the menu. Deletion runs from the view model through
 * DeleteDeviceInteraction to a confirmation dialog and then DeleteDeviceCommand. _fabMenuVisible
 * records whether the sub-buttons are unfolded, so the main button can toggle them.
 */
using System;
using Acr.UserDialogs;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Fragments;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.App.Core.Converters;
using Torvitec.BleApp.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Torvitec.BleApp.Core.Views;
using Torvitec.Core.Input;

namespace Torvitec.BleApp.Android.Fragments;

/// <summary>
/// Detail view for a specific appliance. That's where you can modify the devices keys.
/// </summary>
[TranslatedTabLayoutPresentation(
    "taboverview_settings_key_management",
    Resource.Drawable.btn_hamburger,
    Resource.Id.PagerKeys,
    Resource.Id.TabLayout,
    typeof(TabOverviewViewModel))]
[Register("eu.torvitec.ast.telnotra.ApplianceDetailFragment")]
public class ApplianceDetailFragment : ApplianceBaseFragment<ApplianceDetailViewModel>, View.IOnClickListener
{
    /// <summary>
    /// Degrees the main button is rotated to while the menu is open; hiding rotates it back to 0.
    /// </summary>
    private const float FloatingActionMenuButtonOpenRotation = 225;
    /// <summary>
    /// True between ShowFloatingActionMenu and HideFloatingActionMenu, and decides which of the two
    /// a tap on the main button runs.
    /// </summary>
    private bool _fabMenuVisible = false;

    protected override int ContentLayout => Resource.Layout.fragment_appliance_detail;

    protected FloatingActionButton FloatingActionMenuButton { get; set; } = null!;

    protected FloatingActionButton AddAdminKeyButton { get; set; } = null!;

    protected TextView AddAdminKeyLabel { get; set; } = null!;

    protected FloatingActionButton AddUserKeyButton { get; set; } = null!;

    protected TextView AddUserKeyLabel { get; set; } = null!;

    protected FloatingActionButton AddOneTimeKeyButton { get; set; } = null!;

    protected TextView AddOneTimeKeyLabel { get; set; } = null!;

    protected MvvmCross.DroidX.RecyclerView.MvxRecyclerView KeysRecyclerView { get; set; } = null!;

    public ApplianceDetailFragment()
    {
    }

    public ApplianceDetailFragment(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public IMvxInteraction<string>? DeleteDeviceInteraction
    {
        get => null;
        set
        {
            // Disposes any earlier subscription before subscribing to the new interaction, so each
            // rebinding leaves one weak handler active. UnsubscribeInteractions releases that
            // handler as well.
            _deleteDeviceInteractionSubscription?.Dispose();
            _deleteDeviceInteractionSubscription = value!.WeakSubscribe(OnDeleteDeviceRequested);
        }
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        SetupMenuClickListener();
    }

    private void InflateMenus()
    {
        Toolbar!.InflateMenu(Resource.Menu.menu_appliance_detail);
    }

    private void SetupMenuClickListener()
    {
        // The item id is matched at click time, so the handler works whenever the menu gets
        // inflated. Ids other than delete and support are ignored.
        Toolbar!.MenuItemClick += (object? sender, Toolbar.MenuItemClickEventArgs e) =>
        {
            switch (e.Item!.ItemId)
            {
                case Resource.Id.menu_delete_appliance:
                    ViewModel.TriggerDeleteDeviceCommand.Dispatch(null);
                    break;

                case Resource.Id.menu_support:
                    ViewModel.NavigateToSupportCommand.Dispatch(null);
                    break;
            }
        };
    }

    protected override void UpdateViewReferences()
    {
        base.UpdateViewReferences();

        KeysRecyclerView = FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(global::Android.Resource.Id.List)!;
        FloatingActionMenuButton = FindViewById<FloatingActionButton>(Resource.Id.addKeyFbtn)!;
        AddAdminKeyButton = FindViewById<FloatingActionButton>(Resource.Id.btn_item_admin)!;
        AddAdminKeyLabel = FindViewById<TextView>(Resource.Id.label_item_admin)!;
        AddUserKeyButton = FindViewById<FloatingActionButton>(Resource.Id.btn_item_user)!;
        AddUserKeyLabel = FindViewById<TextView>(Resource.Id.label_item_user)!;
        AddOneTimeKeyButton = FindViewById<FloatingActionButton>(Resource.Id.btn_item_onetime)!;
        AddOneTimeKeyLabel = FindViewById<TextView>(Resource.Id.label_item_oneTime)!;
    }

    protected override void CreateBindings()
    {
        base.CreateBindings();

        // Items come from vm.Keys and the single header from the access-level information, both
        // bound below.
        var adapter = new HeaderFooterAdapter(BindingContext);
        KeysRecyclerView.Adapter = adapter;

        // Every button shares this fragment as its listener, and OnClick tells them apart by view
        // id.
        FloatingActionMenuButton.SetOnClickListener(this);
        AddAdminKeyButton.SetOnClickListener(this);
        AddUserKeyButton.SetOnClickListener(this);
        AddUserKeyButton.SetOnClickListener(this);
        AddOneTimeKeyButton.SetOnClickListener(this);

        var set = this.CreateBindingSet<ApplianceDetailFragment, ApplianceDetailViewModel>(ViewModel);

        set.Bind(Toolbar).For(t => t!.Title).To(vm => vm.Title);

        set.Bind(adapter).For(a => a.ItemsSource).To(vm => vm.Keys);
        set.Bind(adapter).For(a => a.HeadersSource).To(vm => vm.UserAccessLevelInformation)
           .WithConversion(new SingleItemListValueConverter(), null);

        set.Bind(this).For(t => t.DeleteDeviceInteraction).To(vm => vm.DeleteDeviceInteraction).OneWay();

        // Visibility follows HasRootAccess. The key buttons can only be reached by tapping this
        // one.
        set.Bind(FloatingActionMenuButton).For(FloatingActionMenuButton.BindVisible()).To(vm => vm.HasRootAccess);

        set.Apply();

        InflateMenus();
    }

    private IDisposable? _deleteDeviceInteractionSubscription;

    private void OnDeleteDeviceRequested(object? sender, MvvmCross.Base.MvxValueEventArgs<string>? args)
    {
        // The dialog only asks the question. Deletion happens in OnDeleteDeviceSubmitted, which
        // receives the user's choice through OnAction. The interaction's string payload is not
        // used.
        UserDialogs.Instance.Confirm(new ConfirmConfig
        {
            Title = Strings.DeviceDeleteTitle,
            Message = Strings.DeviceDeleteDescription,
            OkText = Strings.CommonYes,
            CancelText = Strings.CommonNo,
            OnAction = OnDeleteDeviceSubmitted
        });
    }

    private async void OnDeleteDeviceSubmitted(bool confirmed)
    {
        if (!confirmed) return;
        // Nothing follows the await, so ConfigureAwait(false) only means the command's completion
        // need not resume on the UI thread.
        await ViewModel.DeleteDeviceCommand.ExecuteAsync(null).ConfigureAwait(false);
    }

    public void OnClick(View? v)
    {
        // Each sub-button folds the menu before dispatching its command, so the main button is
        // back at rotation 0 after a choice. Unknown ids do nothing.
        switch (v!.Id)
        {
            case Resource.Id.addKeyFbtn:
                ToggleFloatingActionMenu();
                break;

            case Resource.Id.btn_item_admin:
                HideFloatingActionMenu();
                ViewModel.TriggerAddNewAdminKeyCommand.Dispatch(null);
                break;

            case Resource.Id.btn_item_user:
                HideFloatingActionMenu();
                ViewModel.TriggerAddNewUserKeyCommand.Dispatch(null);
                break;

            case Resource.Id.btn_item_onetime:
                HideFloatingActionMenu();
                ViewModel.TriggerAddNewOneTimeKeyCommand.Dispatch(null);
                break;
        }
    }

    private void ToggleFloatingActionMenu()
    {
        if (_fabMenuVisible)
            HideFloatingActionMenu();
        else
            ShowFloatingActionMenu();
    }

    private void HideFloatingActionMenu()
    {
        FloatingActionMenuButton.Animate()!.Rotation(0);
        HideAnimated(AddAdminKeyButton);
        HideAnimated(AddAdminKeyLabel);
        HideAnimated(AddUserKeyButton);
        HideAnimated(AddUserKeyLabel);
        HideAnimated(AddOneTimeKeyButton);
        HideAnimated(AddOneTimeKeyLabel);
        _fabMenuVisible = false;
    }

    private void ShowFloatingActionMenu()
    {
        FloatingActionMenuButton.Animate()!.Rotation(FloatingActionMenuButtonOpenRotation);
        // When CanAddAdmin is false, the admin button and label are left untouched and only the
        // user and one-time entries unfold.
        if (ViewModel.CanAddAdmin)
        {
            ShowFloatingActionButtonAnimated(AddAdminKeyButton);
            ShowLabelAnimated(AddAdminKeyLabel);
        }
        ShowFloatingActionButtonAnimated(AddUserKeyButton);
        ShowLabelAnimated(AddUserKeyLabel);
        ShowFloatingActionButtonAnimated(AddOneTimeKeyButton);
        ShowLabelAnimated(AddOneTimeKeyLabel);
        _fabMenuVisible = true;
    }

    /// <summary>
    /// The pad comes from the main button's height: 168 / 3 is 56 by integer division, and with
    /// Dimensions.Density 3 that gives 56 / 3 ≈ 18.67. A bottom margin of 48 then gives a start
    /// offset of about 29.3.
    /// </summary>
    private void MarginAndPaddingForAnimation(View view, out int bottomMargin, out float pad)
    {
        bottomMargin = ((ViewGroup.MarginLayoutParams)view.LayoutParameters!).BottomMargin;
        pad = FloatingActionMenuButton.Height / 3 / Dimensions.Density;
    }

    private void ShowFloatingActionButtonAnimated(FloatingActionButton button)
    {
        MarginAndPaddingForAnimation(button, out int bottomMargin, out float pad);

        button.Visibility = ViewStates.Visible;
        // The button appears fully opaque at the offset and slides up to its layout position.
        button.TranslationY = bottomMargin - pad;
        button.Alpha = 1;
        button.Animate()!.TranslationY(0);
    }

    private void ShowLabelAnimated(TextView label)
    {
        MarginAndPaddingForAnimation(label, out int bottomMargin, out float pad);

        label.Visibility = ViewStates.Visible;
        label.TranslationY = bottomMargin - pad;
        // Unlike the buttons, labels fade in from transparent while they slide.
        label.Alpha = 0;
        label.Animate()!.TranslationY(0).Alpha(1);
    }

    private void HideAnimated(View view)
    {
        MarginAndPaddingForAnimation(view, out int bottomMargin, out float pad);

        // Fades out and slides back to the start offset, then turns Invisible once the animation
        // ends. The view keeps its layout space and can be shown again by the show helpers.
        view.Animate()!
            .Alpha(0)
            .TranslationY(bottomMargin - pad)
            .WithEndAction(new Java.Lang.Runnable(() => view.Visibility = ViewStates.Invisible));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        UnsubscribeInteractions();
    }

    protected override void Dispose(bool disposing)
    {
        // OnDestroy and Dispose both release the subscription. The field is nulled, so whichever
        // call comes second does nothing.
        UnsubscribeInteractions();
        base.Dispose(disposing);
    }

    private void UnsubscribeInteractions()
    {
        _deleteDeviceInteractionSubscription?.Dispose();
        _deleteDeviceInteractionSubscription = null;
    }
}
