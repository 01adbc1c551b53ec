/*
 * Offers three ways to start commissioning: scanning a door data code, manual commissioning, or
 * picking a template. Each button runs a view model command, and the scan button is shown only
 * while CanScanCode is true. Buttons are looked up in UpdateViewReferences and then bound in
 * CreateBindings. Back presses dispatch the disconnect command instead of using the default back
 * handling.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.obratix.customers.torvitec.bluecontrol.SelectKindOfCommissioningActivity")]
    [Activity(Theme = "@style/AppTheme")]
    public class SelectKindOfCommissioningActivity : BindingActivity<SelectKindOfCommissioningViewModel>
    {
        private Button _scanDoorDataCodeButton;
        private Button _manualCommissioningButton;
        private Button _selectTemplateButton;

        protected override int ContentLayout => Resource.Layout.activity_select_kind_of_commissioning;

        public SelectKindOfCommissioningActivity()
        {
            LeakDetection.Default.Track(this);
        }

        public SelectKindOfCommissioningActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            // These fields stay null until this runs, and CreateBindings binds them, so the layout
            // must contain all three ids.
            _scanDoorDataCodeButton = SafeFindViewById<Button>(Resource.Id.activity_select_kind_of_commissioning_scan_door_data_code_button);
            _manualCommissioningButton = SafeFindViewById<Button>(Resource.Id.activity_select_kind_of_commissioning_manual_button);
            _selectTemplateButton = SafeFindViewById<Button>(Resource.Id.activity_select_kind_of_commissioning_templates_button);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<SelectKindOfCommissioningActivity, SelectKindOfCommissioningViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            SupportActionBar.SetUpAsCloseIndicator();

            // Binding a button straight to a command uses its click event, so a tap runs the
            // command.
            set.Bind(_scanDoorDataCodeButton).To(vm => vm.OpenDoorDataCodeScannerCommand);
            set.Bind(_manualCommissioningButton).To(vm => vm.OpenManualCommissioningCommand);
            set.Bind(_selectTemplateButton).To(vm => vm.OpenTemplateSelectionCommand);

            // BindVisible maps the boolean to the view's visibility, so the scan option disappears
            // when CanScanCode is false.
            set.Bind(_scanDoorDataCodeButton).For(v => v.BindVisible()).To(vm => vm.CanScanCode);

            set.Apply();
        }

        public override void OnBackPressed()
        {
            // Base is not called, so back does not close the activity directly; leaving the screen
            // is left to the disconnect command.
            ViewModel.DisconnectCommand.Dispatch(null);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Pairs with Track in the parameterless constructor and runs after the base dispose.
            LeakDetection.Default.StopTracking(this);
        }
    }
}
