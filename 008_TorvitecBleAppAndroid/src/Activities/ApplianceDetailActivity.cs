/*
 * Shows one appliance's details: a collapsing toolbar titled from the view model, a recycler list
 * of keys with a header, and a floating action menu for adding admin, user or one-time keys.
 * UpdateViewReferences looks up the views, and CreateBindings then wires the click listeners, the
 * adapter and the MvvmCross bindings to those views. Options-menu items map to view-model
 * commands. A delete request from the view model arrives through the DeleteDeviceInteraction
 * setter, asks for a yes/no confirmation and runs the delete command only on yes. The
 * _fabMenuVisible flag is shared by the toggle, show and hide helpers.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.AppBar;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Presenters;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Input;
using MvvmCross.Base;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using static Xamarin.Essentials.Platform;
using Torvitec.BleApp.Core;
using Acr.UserDialogs;
using Torvitec.BleApp.Core.Views;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(ParentActivity = typeof(ApplianceListActivity), Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "eu.obratix.customers.torvitec.bleapp.ApplianceListActivity")]
    [Register("eu.obratix.customers.torvitec.bleapp.ApplianceDetailActivity")]
    [MvxActivityPresentation]
    public class ApplianceDetailActivity : BindingActivity<ApplianceDetailViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// True between ShowFloatingActionMenu and HideFloatingActionMenu, which are the only
        /// places that set it. ToggleFloatingActionMenu reads it to decide which of the two to
        /// call.
        /// </summary>
        private bool _fabMenuVisible;
        /// <summary>
        /// Current subscription to the view model's delete interaction. It is replaced on every set
        /// of DeleteDeviceInteraction and disposed in UnsubscribeInteractions.
        /// </summary>
        private IDisposable _deleteDeviceInteractionSubscription;

        protected FloatingActionButton FloatingActionMenuButton { get; set; }
        protected FloatingActionButton AddAdminKeyButton { get; set; }
        protected TextView AddAdminKeyLabel { get; set; }
        protected FloatingActionButton AddUserKeyButton { get; set; }
        protected TextView AddUserKeyLabel { get; set; }
        protected FloatingActionButton AddOneTimeKeyButton { get; set; }
        protected TextView AddOneTimeKeyLabel { get; set; }

        protected CollapsingToolbarLayout Toolbar { get; set; }
        protected MvxRecyclerView KeysRecyclerView { get; set; }

        protected override int ContentLayout => Resource.Layout.activity_appliancedetail;

        /// <summary>
        /// Used as a one-way binding target, so the bound value is consumed in the setter. Each new
        /// interaction disposes the previous subscription before subscribing again.
        /// </summary>
        public IMvxInteraction<string> DeleteDeviceInteraction
        {
            get { return null; }
            set
            {
                _deleteDeviceInteractionSubscription?.Dispose();
                // The subscription is weak, so the view model's interaction does not keep this
                // activity alive.
                _deleteDeviceInteractionSubscription = value.WeakSubscribe(OnDeleteDeviceRequested);
            }
        }

        /// <summary>
        /// Rotation in degrees for the main button while the menu is open. HideFloatingActionMenu
        /// animates it back to 0.
        /// </summary>
        const float FloatingActionMenuButtonOpenRotation = 225f;

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            MenuInflater.Inflate(Resource.Menu.activity_appliancedetail, menu);
            return true;
        }

        /// <summary>
        /// Each app item resolves to a command, while Home navigates up and returns at once. An
        /// unknown item leaves command null, and a command that cannot execute is skipped. In both
        /// cases the method returns false, so the selection counts as not handled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ICommand command = null;

            switch (item.ItemId)
            {
                case Resource.Id.menu_delete_appliance:
                    command = ViewModel.TriggerDeleteDeviceCommand;
                    break;
                case Resource.Id.menu_appliance_settings:
                    command = ViewModel.TriggerShowDeviceSettingsCommand;
                    break;
                case Resource.Id.menu_appliance_support:
                    command = ViewModel.NavigateToSupportCommand;
                    break;
                case global::Android.Resource.Id.Home:
                    ActivityNavigation.NavigateUp(this);
                    return true;
            }

            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
                return true;
            }

            return false;
        }

        #region Databinding

        /// <summary>
        /// CreateBindings dereferences every view found here, so this lookup must run before it.
        /// The list uses the platform's own list id, not an app resource id.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            Toolbar = FindViewById<CollapsingToolbarLayout>(Resource.Id.toolbar_appliancedetail);
            KeysRecyclerView = FindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);
            FloatingActionMenuButton = FindViewById<FloatingActionButton>(Resource.Id.floatingActionMenuButton);
            AddAdminKeyButton = FindViewById<FloatingActionButton>(Resource.Id.floatingActionAdminKeyButton);
            AddAdminKeyLabel = FindViewById<TextView>(Resource.Id.addAdminKeyLabel);
            AddUserKeyButton = FindViewById<FloatingActionButton>(Resource.Id.floatingActionUserKeyButton);
            AddUserKeyLabel = FindViewById<TextView>(Resource.Id.addUserKeyLabel);
            AddOneTimeKeyButton = FindViewById<FloatingActionButton>(Resource.Id.floatingActionOneTimeKeyButton);
            AddOneTimeKeyLabel = FindViewById<TextView>(Resource.Id.addOneTimeKeyLabel);
        }

        protected override void CreateBindings()
        {
            // The adapter shows Keys as items and UserAccessLevelInformation as its header source.
            // SingleItemListValueConverter converts the header value before it is assigned.
            var headerFooterAdapter = new HeaderFooterAdapter(BindingContext);
            KeysRecyclerView.Adapter = headerFooterAdapter;

            // Every button routes to this activity's OnClick, which switches on the view id.
            FloatingActionMenuButton.SetOnClickListener(this);
            AddAdminKeyButton.SetOnClickListener(this);
            AddUserKeyButton.SetOnClickListener(this);
            AddUserKeyButton.SetOnClickListener(this);
            AddOneTimeKeyButton.SetOnClickListener(this);

            var bindingSet = this.CreateBindingSet<ApplianceDetailActivity, ApplianceDetailViewModel>(ViewModel);
            bindingSet.Bind(Toolbar).For(t => t.Title).To(vm => vm.Title);
            bindingSet.Bind(headerFooterAdapter).For(a => a.ItemsSource).To(vm => vm.Keys);
            bindingSet.Bind(headerFooterAdapter).For(a => a.HeadersSource).To(vm => vm.UserAccessLevelInformation)
                .WithConversion(new SingleItemListValueConverter(), null);
            // One-way, so the view model pushes its interaction into the setter above.
            bindingSet.Bind(this).For(t => t.DeleteDeviceInteraction).To(vm => vm.DeleteDeviceInteraction).OneWay();
            // The whole floating menu is reachable only while HasRootAccess is true.
            bindingSet.Bind(FloatingActionMenuButton).For(FloatingActionMenuButton.BindVisible()).To(vm => vm.HasRootAccess);

            bindingSet.Apply();
        }

        /// <summary>
        /// The string payload is not used. The dialog's answer goes to OnDeleteDeviceSubmitted.
        /// </summary>
        void OnDeleteDeviceRequested(object sender, MvxValueEventArgs<string> args)
        {
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                Title = Strings.DeviceDeleteTitle,
                Message = Strings.DeviceDeleteDescription,
                OkText = Strings.CommonYes,
                CancelText = Strings.CommonNo,
                OnAction = OnDeleteDeviceSubmitted,
            });
        }

        /// <summary>
        /// This is async void because the dialog's OnAction takes a void callback. Nothing runs
        /// after the await, so resuming off the UI thread through ConfigureAwait(false) touches no
        /// views.
        /// </summary>
        async void OnDeleteDeviceSubmitted(bool confirmed)
        {
            if (confirmed)
            {
                await ViewModel.DeleteDeviceCommand.ExecuteAsync().ConfigureAwait(false);
            }
        }

        #endregion Databinding

        #region IOnClickListener

        /// <summary>
        /// The main button only toggles the menu. Each key button closes the menu first and then
        /// dispatches its view-model command.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.floatingActionMenuButton:
                    ToggleFloatingActionMenu();
                    break;
                case Resource.Id.floatingActionAdminKeyButton:
                    HideFloatingActionMenu();
                    ViewModel.TriggerAddNewAdminKeyCommand.Dispatch();
                    break;
                case Resource.Id.floatingActionUserKeyButton:
                    HideFloatingActionMenu();
                    ViewModel.TriggerAddNewUserKeyCommand.Dispatch();
                    break;
                case Resource.Id.floatingActionOneTimeKeyButton:
                    HideFloatingActionMenu();
                    ViewModel.TriggerAddNewOneTimeKeyCommand.Dispatch();
                    break;
            }
        }

        private void ToggleFloatingActionMenu()
        {
            if (_fabMenuVisible)
            {
                HideFloatingActionMenu();
                return;
            }

            ShowFloatingActionMenu();
        }

        private void HideFloatingActionMenu()
        {
            FloatingActionMenuButton.Animate().Rotation(0);

            HideAnimated(AddAdminKeyButton);
            HideAnimated(AddAdminKeyLabel);
            HideAnimated(AddUserKeyButton);
            HideAnimated(AddUserKeyLabel);
            HideAnimated(AddOneTimeKeyButton);
            HideAnimated(AddOneTimeKeyLabel);

            _fabMenuVisible = false;
        }

        /// <summary>
        /// The admin button and label are shown only when CanAddAdmin is true, while the user and
        /// one-time entries always appear. Hiding always animates all six views, whatever
        /// CanAddAdmin was.
        /// </summary>
        private void ShowFloatingActionMenu()
        {
            FloatingActionMenuButton.Animate().Rotation(FloatingActionMenuButtonOpenRotation);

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
        /// The view must carry MarginLayoutParams. The Height / 3 division is done in integers
        /// before dividing by density. Example: with Height 168 and density 2, pad is 56 / 2 = 28.
        /// With a bottom margin of 40, the start offset is 12.
        /// </summary>
        private void MarginAndPaddingForAnimation(View view, out int bottomMargin, out float pad)
        {
            var layoutParams = view.LayoutParameters as ViewGroup.MarginLayoutParams;
            bottomMargin = layoutParams.BottomMargin;
            pad = FloatingActionMenuButton.Height / 3 / Dimensions.Density;
        }

        private void ShowFloatingActionButtonAnimated(FloatingActionButton button)
        {
            MarginAndPaddingForAnimation(button, out int bottomMargin, out float pad);

            button.Visibility = ViewStates.Visible;
            // The button starts shifted down by bottomMargin - pad and slides to 0, fully opaque
            // from the start.
            button.TranslationY = bottomMargin - pad;
            button.Alpha = 1;
            button.Animate().TranslationY(0);
        }

        private void ShowLabelAnimated(TextView label)
        {
            MarginAndPaddingForAnimation(label, out int bottomMargin, out float pad);

            label.Visibility = ViewStates.Visible;
            label.TranslationY = bottomMargin - pad;
            // Labels differ from buttons by fading in from alpha 0 while they slide.
            label.Alpha = 0;
            label.Animate().TranslationY(0).Alpha(1);
        }

        private void HideAnimated(View view)
        {
            MarginAndPaddingForAnimation(view, out int bottomMargin, out float pad);

            // The view slides back to the same offset that Show starts from. It becomes Invisible
            // only in the end action, after the fade finishes, and Invisible still keeps its
            // layout space.
            view.Animate().Alpha(0).TranslationY(bottomMargin - pad).WithEndAction(new Java.Lang.Runnable(() =>
            {
                view.Visibility = ViewStates.Invisible;
            }));
        }

        #endregion IOnClickListener

        #region Activity

        /// <summary>
        /// Both OnDestroy and Dispose unsubscribe. Because the field is nulled, a second call does
        /// nothing.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnsubscribeInteractions();
        }

        protected override void Dispose(bool disposing)
        {
            UnsubscribeInteractions();
            base.Dispose(disposing);
        }

        void UnsubscribeInteractions()
        {
            _deleteDeviceInteractionSubscription?.Dispose();
            _deleteDeviceInteractionSubscription = null;
        }

        #endregion Activity
    }
}
