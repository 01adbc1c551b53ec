using Android.App;
using Android.Content.PM;
using Google.Android.Material.AppBar;
using Google.Android.Material.Snackbar;
using MvvmCross.Binding.BindingContext;
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.OS;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Extensions.Content;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Extensions.MvvmCross;
using Torvitec.BleApp.Android.Services;
using Torvitec.BleApp.Android.Views.RecyclerViewHelper;
using Torvitec.BleApp.Core.Shared;
using Torvitec.BleApp.Core.ViewModels;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Base;
using MvvmCross.ViewModels;
using System.Linq.Expressions;
using Android.Content.Res;
using System.Runtime.CompilerServices;
using Java.Interop;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using Torvitec.Core.Input;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Converters;
using MvvmCross.Core;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Views;
using MvvmCross.WeakSubscription;
using Google.Android.Material.Badge;
using MvvmCross.Plugin.Messenger;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Text.Method;




namespace Torvitec.BleApp.Android.Activities
{
    [global::Android.App.ActivityAttribute(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme", Exported = false)]
    [global::MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation] [global::Android.Runtime.RegisterAttribute ("eu.torvitec.ast.telnotra.TeachingActivity")]
    public class TeachingActivity : Torvitec.App.Android.Activities.BindingActivity<Torvitec.BleApp.Core.ViewModels.TeachingViewModel>
    {
        #pragma warning disable 169,414

        protected global::Android.Widget.ProgressBar ProgressIndicator { get; set; }

        protected global::Google.Android.Material.TextField.TextInputLayout DeviceNameInputLayout { get; set; }

        protected global::Google.Android.Material.TextField.TextInputEditText DeviceNameInput { get; set; }

        protected global::Android.Widget.Button ChooseDeviceNameButton { get; set; }

        protected global::Android.Widget.TextView SuccessMessageLabel { get; set; }

        protected global::Android.Widget.ImageView SuccessIcon { get; set; }

        protected global::Android.Widget.TextView FailureMessageLabel { get; set; }

        protected global::Android.Widget.ImageView FailureIcon { get; set; }

        protected global::Android.Widget.TextView HintLabel { get; set; }

        protected global::Android.Widget.Button HintEnableBleButton { get; set; }

        protected global::Android.Widget.Button HintResetBleButton { get; set; }

        protected override int ContentLayout => 2131493088;

		private MvvmCross.ViewModels.IMvxInteraction _confirmCancellationInteraction;
		public MvvmCross.ViewModels.IMvxInteraction ConfirmCancellationInteraction
		{
			get
            { 
                return _confirmCancellationInteraction;
            }
			set
            {
				InteractionBinding.Update(ref _confirmCancellationInteraction, value, OnConfimCancellationInteractionTriggered); 
			}
		}

		public bool Cancelable
        {
			get
            {
                return base.ViewModel.Cancelable;
            }
			set
            {
                if (value)
                {
                    this.InvalidateOptionsMenu();
                }
                else
                {
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    SupportActionBar.SetDisplayShowHomeEnabled(true);
                    this.InvalidateOptionsMenu();
                }
			}
		}

        public TeachingActivity()
        {
        }

        public TeachingActivity(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void SetupActionBar()
        {
            var toolbar = this.SafeFindViewById<global::Google.Android.Material.AppBar.MaterialToolbar>(2131297213);
            this.SetSupportActionBar(toolbar);
        }

        #pragma warning disable 649

        protected override void UpdateViewReferences()
        {
            ProgressIndicator = FindViewById<global::Android.Widget.ProgressBar>(global::Android.Resource.Id.Progress);
            HintLabel = FindViewById<global::Android.Widget.TextView>(2131296677);
            DeviceNameInputLayout = FindViewById<global::Google.Android.Material.TextField.TextInputLayout>(global::Android.Resource.Id.Toggle);
            DeviceNameInput = FindViewById<global::Google.Android.Material.TextField.TextInputEditText>(2131297185);
            ChooseDeviceNameButton = FindViewById<global::Android.Widget.Button>(2131296423);
            SuccessMessageLabel = FindViewById<global::Android.Widget.TextView>(2131297137);
            SuccessIcon = FindViewById<global::Android.Widget.ImageView>(2131297136);
            FailureMessageLabel = FindViewById<global::Android.Widget.TextView>(2131296635);
            FailureIcon = FindViewById<global::Android.Widget.ImageView>(2131296634);
            HintEnableBleButton = FindViewById<global::Android.Widget.Button>(2131296400);
            HintResetBleButton = FindViewById<global::Android.Widget.Button>(2131296399);

            Disposables.Add(ChooseDeviceNameButton.WeakSubscribe("Click", OnChooseDeviceNameButtonClicked));
        }

        #pragma warning restore 649



        protected override void CreateBindings()
        {
            var vmBindingSet = this.CreateBindingSet<TeachingActivity, Torvitec.BleApp.Core.ViewModels.TeachingViewModel>();
            vmBindingSet.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);
            vmBindingSet.Bind(ProgressIndicator).For(v => v.BindVisible()).To(vm => vm.IsTeaching);
            vmBindingSet.Bind(HintLabel).For(v => v.BindVisible()).To(vm => vm.IsTeaching);
            vmBindingSet.Bind(DeviceNameInput).For(v => v.Text).To(vm => vm.ApplianceNameEntry.Value).TwoWay();
            vmBindingSet.Bind(DeviceNameInputLayout).For(v => v.BindVisible()).To(vm => vm.IsNamingDevice);
            vmBindingSet.Bind(DeviceNameInputLayout).For(v => v.Error).To(vm => vm.ApplianceNameEntry.ErrorMessage);
            vmBindingSet.Bind(ChooseDeviceNameButton).To(vm => vm.ChooseDeviceNameCommand);
            vmBindingSet.Bind(ChooseDeviceNameButton).For(v => v.BindVisible()).To(vm => vm.IsNamingDevice);
            vmBindingSet.Bind(SuccessMessageLabel).For(v => v.BindVisible()).To(vm => vm.IsNamingDevice);
            vmBindingSet.Bind(SuccessIcon).For(v => v.BindVisible()).To(vm => vm.IsNamingDevice);
            vmBindingSet.Bind(SuccessMessageLabel).For(v => v.Text).To(vm => vm.SuccessMessage);
            vmBindingSet.Bind(FailureMessageLabel).For(v => v.BindVisible()).To(vm => vm.IsTeachFailure);
            vmBindingSet.Bind(FailureIcon).For(v => v.BindVisible()).To(vm => vm.IsTeachFailure);
            vmBindingSet.Bind(FailureMessageLabel).For(v => v.Text).To(vm => vm.FailureMessage);
            vmBindingSet.Bind(HintEnableBleButton).For(v => v.BindVisible()).ByCombining(ValueCombiners.And, vm => vm.IsTeachFailure, vm => vm.ShowBleActivationHint);
            vmBindingSet.Bind(HintEnableBleButton).To(vm => vm.ShowEnableBleHintCommand);
            vmBindingSet.Bind(HintResetBleButton).For(v => v.BindVisible()).ByCombining(ValueCombiners.And, vm => vm.IsTeachFailure, vm => vm.ShowResetDriveBleHint);
            vmBindingSet.Bind(HintResetBleButton).To(vm => vm.ShowResetDriveHintCommand);
            vmBindingSet.Bind(this).For(v => v.ConfirmCancellationInteraction).To(vm => vm.ConfirmCancellationInteraction);
            vmBindingSet.Bind(this).For(v => v.Cancelable).To(vm => vm.Cancelable);
            vmBindingSet.Apply();
        }

        private void OnChooseDeviceNameButtonClicked(object sender, EventArgs e)
        {
            this.HideKeyboard(DeviceNameInput);
        }

        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            if (Cancelable)
            {
                MenuInflater.Inflate(2131623945, menu);
            }

            return true;
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            ICommand? command = null;

            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                case 2131296439:
                    command = ViewModel.TriggerCancelCommand;
                    break;
            }

            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void OnBackPressed()
        {
            Commands.Dispatch(ViewModel.TriggerCancelCommand, null);
        }

        private void OnConfimCancellationInteractionTriggered(object sender, EventArgs e)
        {
            SharedUserDialogs.ConfimCancellationUserDialog(ViewModel);
        }
    }
}
