/*
 * Dialog-styled screen for fetching a key through KeyFetchViewModel, whose flags drive which parts
 * are visible. While Busy, a loading label and spinner show. When Failed, a failure label and
 * error image show, and when ConnectionFailed, a retry button appears. When the key is password
 * protected, a password section with a hint, error text and a resend button is shown. The retry
 * and secured-fetch buttons both run FetchKeyAsyncCommand, and close, cancel and the back key all
 * end in CancelCommand.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.TextField;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core.Input;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;


namespace Torvitec.BleApp.Android.Activities {
    [Activity(Theme = "@style/AppTheme.Dialog",
        Exported = false)]
    [MvxActivityPresentation]
    [Register("eu.torvitec.ast.telnotra.KeyFetchActivity")]
    public class KeyFetchActivity : BaseDialogActivity<KeyFetchViewModel> {

        protected override int ContentLayout {
            get { return Resource.Layout.activity_key_fetch; }
        }

        protected ImageButton CloseButton { get; set; }
        protected Button CancelButton { get; set; }
        protected Button RetryButton { get; set; }
        protected TextView FailureLabel { get; set; }
        protected TextView LoadingLabel { get; set; }
        protected ProgressBar ActivityIndicator { get; set; }
        protected ImageView ErrorImage { get; set; }
        protected ConstraintLayout EnterPasswordLayout { get; set; }
        protected Button FetchSecuredKeyButton { get; set; }
        protected TextInputLayout PasswordEditTextLayout { get; set; }
        protected TextInputEditText PasswordEditText { get; set; }
        protected TextView PasswordHintText { get; set; }
        protected Button ResendPassword { get; set; }


        public KeyFetchActivity() : base() { }
        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java instance in a managed peer.
        /// </summary>
        public KeyFetchActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void UpdateViewReferences() {
            // The close button uses a platform id rather than an app-defined one, so the layout
            // must declare it with that id.
            CloseButton = SafeFindViewById<ImageButton>(global::Android.Resource.Id.CloseButton);
            CancelButton = SafeFindViewById<Button>(Resource.Id.btn_cancel);
            RetryButton = SafeFindViewById<Button>(Resource.Id.btn_retry);
            FailureLabel = SafeFindViewById<TextView>(Resource.Id.vm_failure);
            LoadingLabel = SafeFindViewById<TextView>(Resource.Id.vm_loading_label);
            ActivityIndicator = SafeFindViewById<ProgressBar>(Resource.Id.vm_loading);
            ErrorImage = SafeFindViewById<ImageView>(Resource.Id.vm_error_image);
            EnterPasswordLayout = SafeFindViewById<ConstraintLayout>(Resource.Id.cl_enter_password);
            FetchSecuredKeyButton = SafeFindViewById<Button>(Resource.Id.fetch_secured_key);
            PasswordEditText = SafeFindViewById<TextInputEditText>(Resource.Id.et_password);
            PasswordEditTextLayout = SafeFindViewById<TextInputLayout>(Resource.Id.et_password_layout);
            PasswordHintText = SafeFindViewById<TextView>(Resource.Id.tv_hint_password);
            ResendPassword = SafeFindViewById<Button>(Resource.Id.resend_password);
        }

        protected override void CreateBindings() {
            var bindingSet = this.CreateBindingSet<KeyFetchActivity, KeyFetchViewModel>();

            bindingSet.Bind(CloseButton).For(v => v.BindClick()).To(vm => vm.CancelCommand);

            bindingSet.Bind(LoadingLabel).For(v => v.BindVisible()).To(vm => vm.Busy);
            bindingSet.Bind(ActivityIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);

            // Retry reuses the same fetch command as the password button, so a retry re-runs the
            // whole fetch.
            bindingSet.Bind(RetryButton).For(v => v.BindClick()).To(vm => vm.FetchKeyAsyncCommand);
            bindingSet.Bind(RetryButton).For(v => v.BindVisible()).To(vm => vm.ConnectionFailed);

            bindingSet.Bind(CancelButton).For(v => v.BindClick()).To(vm => vm.CancelCommand);
            // Cancel shows only once AlreadyFetched is set, while the close button can cancel at
            // any time.
            bindingSet.Bind(CancelButton).For(v => v.BindVisible()).To(vm => vm.AlreadyFetched);

            bindingSet.Bind(FailureLabel).To(vm => vm.FailureMessage);
            bindingSet.Bind(FailureLabel).For(v => v.BindVisible()).To(vm => vm.Failed);

            bindingSet.Bind(ErrorImage).For(v => v.BindVisible()).To(vm => vm.Failed);
            // OneWay: the layout only follows KeyPasswordProtected and never writes back to it.
            bindingSet.Bind(EnterPasswordLayout).For(v => v.BindVisible()).To(vm => vm.KeyPasswordProtected).OneWay();
            // No target property is named, so this binding uses the default target for a Button.
            bindingSet.Bind(FetchSecuredKeyButton).To(vm => vm.FetchKeyAsyncCommand);
            bindingSet.Bind(PasswordEditText).To(vm => vm.Password);
            // TextInputLayout shows this message as error text under the field; a null message
            // clears it.
            bindingSet.Bind(PasswordEditTextLayout).For(v => v.Error).To(vm => vm.PasswordIncorrectMessage);
            bindingSet.Bind(PasswordHintText).To(vm => vm.PasswordHint);
            bindingSet.Bind(ResendPassword).For(v => v.BindClick()).To(vm => vm.ResendPasswordAsyncCommand);

            bindingSet.Apply();
        }
        /// <summary>
        /// The base is not called, so pressing back never closes the dialog directly; it goes
        /// through CancelCommand, the same path as the close button.
        /// </summary>
        public override void OnBackPressed() {
            ViewModel.CancelCommand.Dispatch();
        }
    }
}
