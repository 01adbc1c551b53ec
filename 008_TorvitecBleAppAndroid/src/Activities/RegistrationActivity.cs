/*
 * Shows the sign-up form and ties each input field, its error text, the privacy checkbox, the
 * country-code picker and the progress bar to RegistrationViewModel through MvvmCross bindings.
 * UpdateViewReferences looks up every view by resource id, and CreateBindings then wires those
 * references, so it needs them filled first. Binding AuthenticationCallFinishedInteraction makes
 * the property setter subscribe OnAuthenticationCallFinished to the view model's interaction, and
 * each string the view model raises is shown as a long toast. That toast is kept in a static
 * field, which OnDestroy disposes and clears.
 */
namespace Torvitec.BleApp.Android.Activities
{
    using Torvitec.BleApp.Android.Views.Extensions;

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

    /// <summary>
    /// Registration activity.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait, Exported = false)]
    [Register("eu.torvitec.ast.telnotra.RegistrationActivity")]
    [MvxActivityPresentation]
    public class RegistrationActivity : BindingActivity<RegistrationViewModel>
    {
        /// <summary>
        /// Backing field for AuthenticationCallFinishedInteraction; whatever interaction it holds
        /// has OnAuthenticationCallFinished attached to its Requested event.
        /// </summary>
        private IMvxInteraction<string> _authenticationCallFinishedInteraction;
        /// <summary>
        /// Static, so one slot is shared by every instance of this activity; each new toast
        /// overwrites the reference to the previous one.
        /// </summary>
        private static Toast _errorToast;

        public RegistrationActivity()
        {
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses when it wraps an existing Java instance of
        /// this activity.
        /// </summary>
        public RegistrationActivity(nint ptr, JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        protected override int ContentLayout => Resource.Layout.registration_fragment;

        protected TextInputLayout EmailInputLayout { get; set; }

        protected TextInputEditText EmailInput { get; set; }

        protected TextInputLayout EmailRepeatInputLayout { get; set; }

        protected TextInputEditText EmailRepeatInput { get; set; }

        protected TextInputLayout PasswordInputLayout { get; set; }

        protected TextInputEditText Password { get; set; }

        protected TextInputLayout RepeatedPasswordInputLayout { get; set; }

        protected TextInputEditText RepeatedPassword { get; set; }

        protected TextInputLayout MobileNumberInputLayout { get; set; }

        protected TextInputEditText MobileNumberInput { get; set; }

        protected LinearLayout CountryCodeLayout { get; set; }

        protected ImageView CountryCodeImageView { get; set; }

        protected TextView CountryCodeTextView { get; set; }

        protected CheckBox PrivacyCheckbox { get; set; }

        protected TextView PrivacyTextButton { get; set; }

        protected TextView PrivacyAgreementError { get; set; }

        protected Button RegisterButton { get; set; }

        protected ProgressBar ProgressBar { get; set; }

        /// <summary>
        /// The setter moves the event handler: it detaches from the old interaction and attaches to
        /// the new one, so replacing the value never leaves two subscriptions and assigning null
        /// removes the only one. The OneWay binding in CreateBindings is what sets it.
        /// </summary>
        public IMvxInteraction<string> AuthenticationCallFinishedInteraction
        {
            get => this._authenticationCallFinishedInteraction;
            set
            {
                if (_authenticationCallFinishedInteraction != null)
                {
                    _authenticationCallFinishedInteraction.Requested -= OnAuthenticationCallFinished;
                }

                _authenticationCallFinishedInteraction = value;

                if (_authenticationCallFinishedInteraction != null)
                {
                    _authenticationCallFinishedInteraction.Requested += OnAuthenticationCallFinished;
                }
            }
        }

        /// <summary>
        /// Fills each view property by resource id with SafeFindViewById; CreateBindings reads
        /// these properties, so this must run before it.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            this.EmailInputLayout = this.SafeFindViewById<TextInputLayout>(Resource.Id.mail_til);
            this.EmailInput = this.SafeFindViewById<TextInputEditText>(Resource.Id.mail_et);
            this.EmailRepeatInputLayout = this.SafeFindViewById<TextInputLayout>(Resource.Id.mail_repeat_til);
            this.EmailRepeatInput = this.SafeFindViewById<TextInputEditText>(Resource.Id.mail_repeat_et);
            this.PasswordInputLayout = this.SafeFindViewById<TextInputLayout>(Resource.Id.password_til);
            this.Password = this.SafeFindViewById<TextInputEditText>(Resource.Id.password_et);
            this.RepeatedPasswordInputLayout = this.SafeFindViewById<TextInputLayout>(Resource.Id.password_repeat_til);
            this.RepeatedPassword = this.SafeFindViewById<TextInputEditText>(Resource.Id.password_repeat_et);
            this.MobileNumberInputLayout = this.SafeFindViewById<TextInputLayout>(Resource.Id.mobile_number_til);
            this.MobileNumberInput = this.SafeFindViewById<TextInputEditText>(Resource.Id.mobile_number_et);
            this.CountryCodeLayout = this.SafeFindViewById<LinearLayout>(Resource.Id.countryCodeLayout);
            this.CountryCodeImageView = this.SafeFindViewById<ImageView>(Resource.Id.countryImage);
            this.CountryCodeTextView = this.SafeFindViewById<TextView>(Resource.Id.countryCode);
            this.PrivacyCheckbox = this.SafeFindViewById<CheckBox>(Resource.Id.terms_cb);
            this.PrivacyTextButton = this.SafeFindViewById<TextView>(Resource.Id.terms_tb);
            this.PrivacyAgreementError = this.SafeFindViewById<TextView>(Resource.Id.checkboxErrorTextView);
            this.RegisterButton = this.SafeFindViewById<Button>(Resource.Id.registration_bt);
            this.ProgressBar = this.SafeFindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<RegistrationActivity, RegistrationViewModel>();
            this.EmailRepeatInput.DisablePaste();

            set.Bind(SupportActionBar).For(SeekBar => SeekBar.Title).To(ViewModel => ViewModel.Title);
            // TwoWay, so typing writes back to EmailEntry.Value and view-model changes refresh the
            // field; the layout's Error shows EmailEntry.ErrorMessage under it.
            set.Bind(this.EmailInput).For(v => v.Text).To(vm => vm.EmailEntry.Value).TwoWay();
            set.Bind(this.EmailInputLayout).For(v => v.Error).To(vm => vm.EmailEntry.ErrorMessage);

            // The repeat fields bind to plain view-model properties with their own error
            // properties, not to entry objects with Value and ErrorMessage.
            set.Bind(this.EmailRepeatInput).For(v => v.Text).To(vm => vm.RepeatedEmail).TwoWay();
            set.Bind(this.EmailRepeatInputLayout).For(v => v.Error).To(vm => vm.RepeatedEmailError);

            set.Bind(this.Password).For(v => v.Text).To(vm => vm.PasswordEntry.Value).TwoWay();
            set.Bind(this.PasswordInputLayout).For(v => v.Error).To(vm => vm.PasswordEntry.ErrorMessage);

            set.Bind(this.RepeatedPassword).For(v => v.Text).To(vm => vm.RepeatedPassword).TwoWay();
            set.Bind(this.RepeatedPasswordInputLayout).For(v => v.Error).To(vm => vm.RepeatedPasswordError);

            // With no For, the checkbox uses its default MvvmCross target, its checked state, in
            // both directions.
            set.Bind(this.PrivacyCheckbox).To(vm => vm.AcceptedPrivacyAgreement).TwoWay();
            set.Bind(this.PrivacyTextButton).BindClick().To(vm => vm.OpenPrivacyAgreementCommand);

            // Error text and visibility are bound separately, so the text view shows only while
            // HasPrivacyAgreementError is true.
            set.Bind(this.PrivacyAgreementError).For(v => v.Text).To(vm => vm.PrivacyAgreementError);
            set.Bind(this.PrivacyAgreementError).BindVisible().To(vm => vm.HasPrivacyAgreementError);

            // Default button binding: a click runs SignUpCommand.
            set.Bind(this.RegisterButton).To(vm => vm.SignUpCommand);
            set.Bind(this.CountryCodeLayout).BindClick().To(vm => vm.ShowMobileNumberPhoneRegionsCommand);
            set.Bind(this.CountryCodeTextView).For(v => v.Text).To(vm => vm.MobilePhoneNumberRegionCode);
            // Uses the target binding named ByteToImageConverter to put the view model's Flag data
            // into the image view.
            set.Bind(this.CountryCodeImageView).For("ByteToImageConverter").To(vm => vm.Flag);
            set.Bind(this.MobileNumberInput).For(v => v.Text).To(vm => vm.MobileNumberEntry.Value);
            set.Bind(this.MobileNumberInputLayout).For(v => v.Error).To(vm => vm.MobileNumberEntry.ErrorMessage);
            set.Bind(this.ProgressBar).BindVisible().To(vm => vm.Busy);
            // OneWay: when the view model sets its interaction, the
            // AuthenticationCallFinishedInteraction setter runs and subscribes the handler.
            set.Bind(this).For(t => t.AuthenticationCallFinishedInteraction).To(vm => vm.AuthenticationCallFinishedInteraction).OneWay();
            // No binding in the set takes effect until Apply is called.
            set.Apply();
        }

        /// <summary>
        /// Runs each time Requested is raised, with the message string; RunOnUiThread makes sure
        /// the toast is created and shown on the UI thread even if the interaction is raised from
        /// another thread. Only the latest toast is kept in _errorToast.
        /// </summary>
        private void OnAuthenticationCallFinished(object sender, MvxValueEventArgs<string> args)
        {
            this.RunOnUiThread(() =>
            {
                _errorToast = Toast.MakeText(this, args.Value, ToastLength.Long);
                _errorToast.Show();
            });
        }

        /// <summary>
        /// The handler is detached only when the activity is not finishing; for a finishing
        /// activity the subscription is left as it is. Any stored toast is then disposed and the
        /// static field cleared before the base cleanup runs.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsFinishing)
            {
                this.AuthenticationCallFinishedInteraction = null;
            }

            if (_errorToast != null)
            {
                _errorToast.DisposeIfDisposable();
                _errorToast = null;
            }

            base.OnDestroy();
        }
    }
}
