/*
 * Shows a single login-email field and a reset button bound to ResetPasswordViewModel, with the
 * field's error text and a progress bar driven by the view model. UpdateViewReferences must fill
 * the view properties before CreateBindings uses them. The view model's ResetFinishedInteraction
 * is bound into ErrorOccurredInteraction, whose setter subscribes a handler that shows each raised
 * message as a long toast.
 */
namespace Torvitec.BleApp.Android.Activities
{
    using System;

    using Torvitec.App.Android.Activities;
    using Torvitec.BleApp.Core.ViewModels;

    using global::Android.App;
    using global::Android.Content.PM;
    using global::Android.Runtime;
    using global::Android.Widget;

    using Google.Android.Material.TextField;

using MvvmCross.Binding.BindingContext;
    using MvvmCross.Base;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Presenters.Attributes;
    using MvvmCross.ViewModels;

    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait, Exported = false)]
    [Register("eu.torvitec.ast.telnotra.ResetPasswordActivity")]
    [MvxActivityPresentation]
    public class ResetPasswordActivity : BindingActivity<ResetPasswordViewModel>
    {
        /// <summary>
        /// Backing field; the interaction it holds has OnAuthenticationErrorOccured attached to its
        /// Requested event.
        /// </summary>
        private IMvxInteraction<string> _errorOccurredInteraction;

        public ResetPasswordActivity()
        {
        }

        public ResetPasswordActivity(nint ptr, JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        protected override int ContentLayout => Resource.Layout.reset_password_activity;

        protected TextInputLayout LoginInputLayout { get; set; }

        protected TextInputEditText LoginInput { get; set; }

        protected Button ResetPasswordButton { get; set; }

        protected ProgressBar ProgressBar { get; set; }

        /// <summary>
        /// The setter detaches from the old interaction before attaching to the new one, so at most
        /// one subscription exists and assigning null clears it.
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
        protected override void UpdateViewReferences()
        {
            this.LoginInputLayout = this.SafeFindViewById<TextInputLayout>(Resource.Id.login_til);
            this.LoginInput = this.SafeFindViewById<TextInputEditText>(Resource.Id.login_et);

            this.ResetPasswordButton = this.SafeFindViewById<Button>(Resource.Id.reset_bt);
            this.ProgressBar = this.SafeFindViewById<ProgressBar>(Resource.Id.progressbar);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ResetPasswordActivity, ResetPasswordViewModel>();

            set.Bind(SupportActionBar).For(SeekBar => SeekBar.Title).To(ViewModel => ViewModel.Title);
            // The login field edits EmailEntry.Value in both directions, and its layout shows
            // EmailEntry.ErrorMessage as error text.
            set.Bind(this.LoginInput).For(v => v.Text).To(vm => vm.EmailEntry.Value).TwoWay();
            set.Bind(this.LoginInputLayout).For(v => v.Error).To(vm => vm.EmailEntry.ErrorMessage);
            set.Bind(this.ResetPasswordButton).To(vm => vm.ResetPasswordCommand);
            set.Bind(this.ProgressBar).BindVisible().To(vm => vm.Busy);
            // The view model's ResetFinishedInteraction feeds this property one way, so messages
            // it raises reach OnAuthenticationErrorOccured.
            set.Bind(this).For(t => t.ErrorOccurredInteraction).To(vm => vm.ResetFinishedInteraction).OneWay();
            set.Apply();
        }

        /// <summary>
        /// Posts the toast to the UI thread; an ObjectDisposedException thrown while doing so is
        /// swallowed, so the message is simply dropped. Unlike the registration screen, the toast
        /// is not stored.
        /// </summary>
        private void OnAuthenticationErrorOccured(object sender, MvxValueEventArgs<string> args)
        {
            try
            {
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, args.Value, ToastLength.Long).Show();
                });
            }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// Detaches the handler only when the activity is not finishing, then runs the base
        /// cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsFinishing)
            {
                ErrorOccurredInteraction = null;
            }

            base.OnDestroy();
        }
    }
}
