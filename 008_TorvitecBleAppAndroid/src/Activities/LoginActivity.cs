/*
 * Runs the login page. The email and password fields are bound two-way to the view model's
 * entries, and each entry's error message appears on its input layout. Buttons and links run the
 * login, password-reset, registration and onboarding commands, and a progress bar follows Busy.
 * Error messages arrive through an interaction: a one-way binding sets ErrorOccurredInteraction,
 * whose setter attaches the toast handler, and each request shows a long toast. OnDestroy releases
 * the last toast.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using Google.Android.Material.TextField;

using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;

using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android.Activities
{
    [Preserve(AllMembers = true)]
    [Activity(Exported = false, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [Register("eu.torvitec.ast.telnotra.LoginActivity")]
    [MvxActivityPresentation]
    public class LoginActivity : BindingActivity<LoginViewModel>
    {
        private IMvxInteraction<string> _errorOccurredInteraction;

        /// <summary>
        /// The setter unsubscribes from the old interaction before subscribing to the new one, so
        /// the handler is attached at most once. A replaced interaction no longer raises toasts
        /// here, and assigning null only detaches.
        /// </summary>
        public IMvxInteraction<string> ErrorOccurredInteraction
        {
            get => _errorOccurredInteraction;
            set
            {
                if (_errorOccurredInteraction != null)
                {
                    _errorOccurredInteraction.Requested -= OnAuthenticationErrorOccured;
                }

                _errorOccurredInteraction = value;
                if (_errorOccurredInteraction != null)
                {
                    _errorOccurredInteraction.Requested += OnAuthenticationErrorOccured;
                }
            }
        }

        #region Overrides of BindingActivity<LoginViewModel>

        #region Overrides of BaseActivity<LoginViewModel>

        protected override int ContentLayout => Resource.Layout.page_login;

        #endregion

        #endregion

        /// <summary>
        /// Each text field has its TextInputLayout kept separately, because errors are shown on the
        /// layout while the text lives in the edit field.
        /// </summary>
        protected TextInputLayout LoginInputLayout { get; set; }
        protected TextInputEditText LoginInput { get; set; }

        protected TextInputLayout PasswordInputLayout { get; set; }
        protected TextInputEditText Password { get; set; }
        protected Button LoginButton { get; set; }
        protected TextView ResetPassword { get; set; }
        protected Button Register { get; set; }
        protected TextView RegisterShowOnboarding { get; set; }
        #region Overrides of BindingActivity<LoginViewModel>

        /// <summary>
        /// This bar is shown and hidden by the Busy binding rather than by code.
        /// </summary>
        protected ProgressBar ProgressBar { get; set; }

        public LoginActivity()
        {
        }

        public LoginActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        #region Overrides of BindingActivity<LoginViewModel>

        /// <inheritdoc />
        protected override void UpdateViewReferences()
        {
            LoginInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.login_view);
            LoginInput = SafeFindViewById<TextInputEditText>(Resource.Id.login_input);
            PasswordInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.page_login_pwd_container);
            Password = SafeFindViewById<TextInputEditText>(Resource.Id.page_login_pwd_input);
            LoginButton = SafeFindViewById<Button>(Resource.Id.login_button);
            ResetPassword = SafeFindViewById<TextView>(Resource.Id.login_reset_password);
            Register = SafeFindViewById<Button>(Resource.Id.login_register);
            ProgressBar = SafeFindViewById<ProgressBar>(Resource.Id.login_progress_bar);
            RegisterShowOnboarding = SafeFindViewById<TextView>(Resource.Id.login_show_onboarding);
        }

        #region Overrides of BindingActivity<LoginViewModel>

        /// <inheritdoc />
        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet(ViewModel);

            set.Bind(SupportActionBar).For(SeekBar => SeekBar.Title).To(ViewModel => ViewModel.Title);

            // TwoWay lets typing update EmailEntry.Value, and a value set in the view model shows
            // up in the field.
            set
                .Bind(LoginInput).For(v => v.Text).To(vm => vm.EmailEntry.Value).TwoWay();
            // The error text is shown under the field on the input layout, and a null message
            // clears it.
            set
                .Bind(LoginInputLayout).For(v => v.Error).To(vm => vm.EmailEntry.ErrorMessage);

            set
                .Bind(Password).For(v => v.Text).To(vm => vm.PasswordEntry.Value).TwoWay();
            set
                .Bind(PasswordInputLayout).For(v => v.Error).To(vm => vm.PasswordEntry.ErrorMessage);

            // With no For clause, the button's default click binding runs LoginCommand.
            set
                .Bind(LoginButton).To(vm => vm.LoginCommand);
            set
                .Bind(ResetPassword).For(v => v.BindClick()).To(vm => vm.OpenResetPasswordCommand);
            set
                .Bind(Register).For(v => v.BindClick()).To(vm => vm.OpenRegistrationCommand);
            set
                .Bind(RegisterShowOnboarding).For(v => v.BindClick()).To(vm => vm.ShowOnboardingCommand);
            // BindVisible shows the progress bar while Busy is true and hides it otherwise.
            set
                .Bind(ProgressBar).For(v => v.BindVisible()).To(vm => vm.Busy);
            // OneWay passes the view model's interaction into this activity's property, where the
            // setter subscribes to it; nothing is written back.
            set
                .Bind(this).For(t => t.ErrorOccurredInteraction).To(vm => vm.ErrorOccurredInteraction).OneWay();

            set.Apply();
        }

        #endregion


        /// <summary>
        /// Whatever thread raises Requested, the toast is built and shown through RunOnUiThread.
        /// args.Value carries the message text.
        /// </summary>
        private void OnAuthenticationErrorOccured(object sender, MvxValueEventArgs<string> args)
        {
            RunOnUiThread(() =>
            {
                // The new toast replaces the reference in _errorToast, which OnDestroy disposes
                // later, and an earlier toast is no longer referenced here.
                _errorToast = Toast.MakeText(this, args.Value, ToastLength.Long);
                _errorToast?.Show();
            });
        }

        protected override void OnDestroy()
        {
            // Detaches from the interaction only when the activity is destroyed without finishing,
            // as happens when it is recreated.
            if (!IsFinishing)
            {
                ErrorOccurredInteraction = null;
            }

            if (_errorToast != null)
            {
                // The toast is disposed and the field is cleared, so a second destroy skips this
                // block.
                _errorToast.DisposeIfDisposable();
                _errorToast = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Because this field is static, all LoginActivity instances share it, and whichever
        /// instance is destroyed releases the most recent toast.
        /// </summary>
        private static Toast _errorToast;


        #endregion
    }

    #endregion

}
