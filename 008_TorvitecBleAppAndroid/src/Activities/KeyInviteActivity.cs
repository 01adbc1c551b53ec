/*
 * Runs a dialog-themed screen where the user enters a key name and an appliance name and starts an
 * import through KeyInviteViewModel. UpdateViewReferences looks up the views and CreateBindings
 * wires them to the view model, so the lookups must run first or the bindings receive null views.
 * While the screen is in the foreground, OnResume registers Bluetooth and location state
 * receivers, and OnPause releases them again. Back presses run the view model's cancel command
 * instead of the default back handling.
 */
using System;
using MvvmCross.Binding.BindingContext;
using MvvmCross;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Google.Android.Material.TextField;
using Google.Android.Material.Snackbar;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Android.Activities;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Base;
using Torvitec.App.Android.Services;
using Torvitec.App.Core.Binding;
using Torvitec.Core.Input;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.Dialog", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.KeyInviteActivity")]
    [MvxActivityPresentation]
    public class KeyInviteActivity : BaseDialogActivity<KeyInviteViewModel>
    {
        protected override int ContentLayout => Resource.Layout.activity_key_invite;

        /// <summary>
        /// Each view property below is set in UpdateViewReferences from the inflated layout.
        /// FindViewById yields null for an id the layout lacks, and the bindings would then receive
        /// that null.
        /// </summary>
        protected ImageButton CloseButton { get; set; }
        protected TextView FailureLabel { get; set; }
        protected TextInputLayout KeyNameInputLayout { get; set; }
        protected TextInputEditText KeyNameInputField { get; set; }
        protected TextInputLayout DeviceNameInputLayout { get; set; }
        protected TextInputEditText DeviceNameInputField { get; set; }
        protected Button ImportButton { get; set; }
        protected ProgressBar ActivityIndicator { get; set; }
        protected ProgressBar ScanningIndicator { get; set; }
        protected TextView ScanningLabel { get; set; }

        public KeyInviteActivity() : base()
        {
        }

        /// <summary>
        /// Called by the Android runtime when it wraps an existing Java object instead of
        /// constructing one from managed code. The transfer argument states who owns the JNI
        /// handle.
        /// </summary>
        public KeyInviteActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void UpdateViewReferences()
        {
            CloseButton = FindViewById<ImageButton>(global::Android.Resource.Id.CloseButton);
            FailureLabel = FindViewById<TextView>(Resource.Id.error_message);
            KeyNameInputLayout = FindViewById<TextInputLayout>(Resource.Id.key_invite_keyName);
            KeyNameInputField = FindViewById<TextInputEditText>(Resource.Id.key_invite_keyName_input);
            DeviceNameInputLayout = FindViewById<TextInputLayout>(Resource.Id.key_invite_applianceName);
            DeviceNameInputField = FindViewById<TextInputEditText>(Resource.Id.key_invite_applianceName_input);
            ImportButton = FindViewById<Button>(Resource.Id.key_invite_import);
            ActivityIndicator = FindViewById<ProgressBar>(Resource.Id.key_invite_activity_indicator);
            ScanningLabel = FindViewById<TextView>(Resource.Id.key_invite_scanning_label);
            ScanningIndicator = FindViewById<ProgressBar>(Resource.Id.key_invite_scanning_indicator);
        }

        protected override void CreateBindings()
        {
            // Collects every binding below, and none of them takes effect until Apply runs at the
            // end of the method.
            var bindingSet = this.CreateBindingSet<KeyInviteActivity, KeyInviteViewModel>();

            bindingSet
                .Bind(CloseButton)
                .For(v => v.BindClick())
                .To(vm => vm.CancelCommand);

            // Without For, the field's default target, its text, is bound, so entered text flows
            // into KeyNameEntry.Value.
            bindingSet
                .Bind(KeyNameInputField)
                .To(vm => vm.KeyNameEntry.Value);

            // The layout shows ErrorMessage beneath the key name field, and a null message clears
            // the error.
            bindingSet
                .Bind(KeyNameInputLayout)
                .For(v => v.Error)
                .To(vm => vm.KeyNameEntry.ErrorMessage);

            bindingSet
                .Bind(DeviceNameInputField)
                .To(vm => vm.ApplianceNameEntry.Value);

            bindingSet
                .Bind(DeviceNameInputLayout)
                .For(v => v.Error)
                .To(vm => vm.ApplianceNameEntry.ErrorMessage);

            bindingSet
                .Bind(ImportButton)
                .To(vm => vm.ImportCommand);

            bindingSet
                .Bind(FailureLabel)
                .To(vm => vm.FailureMessage);

            // The label is shown only while IsFailure is true, and its text comes from
            // FailureMessage in the binding above.
            bindingSet
                .Bind(FailureLabel)
                .For(v => v.BindVisible())
                .To(vm => vm.IsFailure);

            bindingSet
                .Bind(ActivityIndicator)
                .For(v => v.BindVisible())
                .To(vm => vm.Busy);

            // Not inverts Busy. While an operation runs (Busy is true), both name fields are
            // disabled and the activity indicator above is shown.
            bindingSet
                .Bind(KeyNameInputField)
                .For(v => v.Enabled)
                .ByCombining(ValueCombiners.Not, vm => vm.Busy);

            bindingSet
                .Bind(DeviceNameInputField)
                .For(v => v.Enabled)
                .ByCombining(ValueCombiners.Not, vm => vm.Busy);

            bindingSet
                .Bind(ImportButton)
                .For(v => v.Enabled)
                .To(vm => vm.CanImport);

            // NeedsToScanForDevice swaps the import button for the scanning indicator and label.
            // When true, the button is hidden and both scanning views are shown; when false, the
            // reverse.
            bindingSet
                .Bind(ImportButton)
                .For(v => v.BindVisible())
                .ByCombining(ValueCombiners.Not, vm => vm.NeedsToScanForDevice);

            bindingSet
                .Bind(ScanningIndicator)
                .For(v => v.BindVisible())
                .To(vm => vm.NeedsToScanForDevice);

            bindingSet
                .Bind(ScanningLabel)
                .For(v => v.BindVisible())
                .To(vm => vm.NeedsToScanForDevice);

            bindingSet.Apply();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The services are resolved from the IoC container on each call rather than kept in
            // fields. Registration happens after base.OnResume and is undone in OnPause.
            Mvx.IoCProvider.Resolve<AndroidBluetoothLowEnergyAvailabilityService>().RegisterStateChangedReceiver(this);
            var locationService = Mvx.IoCProvider.Resolve<AndroidLocationAvailabilityService>();
            locationService.RegisterStateChangedReceiver(this);
        }

        /// <summary>
        /// Releases the Bluetooth and location receivers that OnResume registered at this screen
        /// (disposing the shared services drops only their receivers; the next registration makes
        /// new ones), after the base pause. The screen that resumes next, or this one again,
        /// registers its own then; released any later (on destroy or by the finalizer), they
        /// would take that screen's receivers with them.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            Mvx.IoCProvider.Resolve<AndroidBluetoothLowEnergyAvailabilityService>().Dispose();
            var locationService = Mvx.IoCProvider.Resolve<AndroidLocationAvailabilityService>();
            locationService.Dispose();
        }

        /// <summary>
        /// base.OnBackPressed is not called, so back does not finish the activity by itself.
        /// Closing is left to the view model's cancel command, the same command the close button
        /// runs.
        /// </summary>
        public override void OnBackPressed()
        {
            Commands.Dispatch(ViewModel.CancelCommand);
        }
    }
}
