/*
 * Takes the old password, a new password and a repetition of it, and binds these fields, a submit
 * button and a spinner to ChangePasswordViewModel. UpdateViewReferences must fill the view
 * properties before CreateBindings reads them. Text flows both ways between the fields and the
 * view model, while error texts, the title and busy state flow only from the view model. Results
 * from the view model's ChangeCallFinishedInteraction arrive through ErrorOccurredInteraction and
 * are shown as long toasts.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Google.Android.Material.TextField;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Register names the Java class, and Exported = false stops other apps from launching this
    /// activity.
    /// </summary>
    [Register("eu.torvitec.ast.telnotra.ChangePasswordActivity")]
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait, Exported = false)]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation]
    public class ChangePasswordActivity : BindingActivity<ChangePasswordViewModel>
    {
        /// <summary>
        /// Every id looked up below has to exist in this layout.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.change_password_page;

        protected TextInputLayout OldPasswordInputLayout { get; set; }
        protected TextInputEditText OldPasswordInput { get; set; }
        protected TextInputLayout NewPasswordInputLayout { get; set; }
        protected TextInputEditText NewPasswordInput { get; set; }
        protected TextInputLayout RepeatedPasswordInputLayout { get; set; }
        protected TextInputEditText RepeatedPasswordInput { get; set; }
        protected global::Android.Widget.Button ChangePasswordButton { get; set; }

        protected global::Android.Widget.ProgressBar ProgressBar { get; set; }

        /// <summary>
        /// Filled by the one-way binding to the view model's ChangeCallFinishedInteraction.
        /// </summary>
        private IMvxInteraction<string> _errorOccurredInteraction;
        public IMvxInteraction<string> ErrorOccurredInteraction
        {
            get => _errorOccurredInteraction;
            set
            {
                // Unsubscribing before storing the new value keeps exactly one handler attached,
                // and assigning null detaches it completely.
                if (_errorOccurredInteraction != null)
                    _errorOccurredInteraction.Requested -= OnAuthenticationErrorOccured;
                _errorOccurredInteraction = value;
                if (_errorOccurredInteraction != null)
                    _errorOccurredInteraction.Requested += OnAuthenticationErrorOccured;
            }
        }

        #region Constructors
        public ChangePasswordActivity()
        {
        }

        /// <summary>
        /// Runtime constructor for wrapping an existing Java instance.
        /// </summary>
        public ChangePasswordActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
        #endregion

        protected override void UpdateViewReferences()
        {
            OldPasswordInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.old_password_input_layout);
            OldPasswordInput = SafeFindViewById<TextInputEditText>(Resource.Id.old_password_input);
            // The new-password views use the ids password_input_layout and new_password_input,
            // while the repeat uses password_input_layout_2 and password_input_2.
            NewPasswordInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.password_input_layout);
            NewPasswordInput = SafeFindViewById<TextInputEditText>(Resource.Id.new_password_input);
            RepeatedPasswordInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.password_input_layout_2);
            RepeatedPasswordInput = SafeFindViewById<TextInputEditText>(Resource.Id.password_input_2);
            ChangePasswordButton = SafeFindViewById<global::Android.Widget.Button>(Resource.Id.change_password_button);
            ProgressBar = SafeFindViewById<global::Android.Widget.ProgressBar>(Resource.Id.spinner);
        }

        protected override void CreateBindings()
        {
            // Bindings go into this set and take effect only after Apply.
            var set = this.CreateBindingSet<ChangePasswordActivity, ChangePasswordViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(SeekBar => SeekBar.Title).To(ViewModel => ViewModel.Title);
            // Both password entries are two-way, so each keystroke updates the view model's Value.
            set.Bind(OldPasswordInput).For(v => v.Text).To(vm => vm.OldPasswordEntry.Value).TwoWay();
            set.Bind(OldPasswordInputLayout).For(v => v.Error).To(vm => vm.OldPasswordEntry.ErrorMessage);
            set.Bind(NewPasswordInput).For(v => v.Text).To(vm => vm.NewPasswordEntry.Value).TwoWay();
            set.Bind(NewPasswordInputLayout).For(v => v.Error).To(vm => vm.NewPasswordEntry.ErrorMessage);
            // The repeated password is bound to a plain string property, and its error to
            // RepeatedPasswordError, rather than to an entry object.
            set.Bind(RepeatedPasswordInput).For(v => v.Text).To(vm => vm.RepeatedPassword).TwoWay();
            set.Bind(RepeatedPasswordInputLayout).For(v => v.Error).To(vm => vm.RepeatedPasswordError);
            // With no For, the button's default binding is its click, which runs
            // ChangePasswordCommand.
            set.Bind(ChangePasswordButton).To(vm => vm.ChangePasswordCommand);
            set.Bind(ProgressBar).For(v => v.BindVisible()).To(vm => vm.Busy);
            // One-way: the view model hands its interaction to the view, and the setter subscribes
            // to it.
            set.Bind(this).For(t => t.ErrorOccurredInteraction).To(vm => vm.ChangeCallFinishedInteraction).OneWay();
            set.Apply();
        }

        private void OnAuthenticationErrorOccured(object sender, MvxValueEventArgs<string> args)
        {
            // Shown on the UI thread whichever thread raises the request.
            RunOnUiThread(() => {
                global::Android.Widget.Toast.MakeText(this, args.Value, global::Android.Widget.ToastLength.Long).Show();
            });
        }
        protected override void OnDestroy()
        {
            // The subscription is released only when the activity is destroyed without finishing,
            // such as during a configuration change.
            if (!IsFinishing)
            {
                ErrorOccurredInteraction = null;
            }
            base.OnDestroy();
        }
    }
}
