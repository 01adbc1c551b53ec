/*
 * Drives a registration form: email and password entries confirmed by repeated values, an optional
 * mobile number with a selectable calling code and flag, and a privacy agreement checkbox. The
 * constructor derives a default calling code and flag from the current UI culture. A region picker
 * page reports the user's choice back through an event, which updates the code, the flag and the
 * mobile entry's Condition. SignUp runs every validator and sends the values to
 * IUserAuthenticationService.Register. It reports the outcome through
 * AuthenticationCallFinishedInteraction, and on success signals true on the parameter given to
 * Prepare and closes the page.
 */
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Reflection;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.SimpleImageTextline;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Views;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class RegistrationViewModel : PageViewModel<RegistrationViewModelResultParameter>
    {
        /// <summary>
        /// Fallback returned by ConvertToIntMobileNumberRegionCode when the region code text cannot
        /// be parsed as an int.
        /// </summary>
        private const int _defaultRegionCode = 49;

        private readonly IUserAuthenticationService _authenticationService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IApplicationConfiguration _applicationConfiguration;

        private IMvxAsyncCommand _signUpCommand;
        private IMvxAsyncCommand _showMobilePhoneNumberRegions;
        private IMvxCommand _openPrivacyCommand;

        private string _repeatedEmail;
        private string _repeatedEmailError;
        private string _repeatedPassword;

        private string _repeatedPasswordError;
        private string _mobilePhoneNumberError;

        private string _mobilePhoneNumberRegionCode;
        private bool _acceptedPrivacyAgreement;
        private string _privacyAgreementError;
        private bool _busy;
        /// <summary>
        /// Flag image bytes for the currently selected calling code, set together with
        /// MobilePhoneNumberRegionCode.
        /// </summary>
        private ReadOnlyCollection<byte> _flag;
        
        /// <summary>
        /// Raised with a user-facing message after each registration attempt; the view subscribes
        /// through AuthenticationCallFinishedInteraction.
        /// </summary>
        private MvxInteraction<string> _registrationCallFinishedInteraction = new MvxInteraction<string>();

        private NameEntryViewModel<Email> _emailEntry = new NameEntryViewModel<Email>();

        private NameEntryViewModel<Password> _passwordEntry = new NameEntryViewModel<Password>();

        private ConditionalNameEntryViewModel<MobileNumberWithoutCountry, int> _mobileNumberEntry = new ConditionalNameEntryViewModel<MobileNumberWithoutCountry, int>();
        
        /// <summary>
        /// Parameter of the most recent region picker navigation. The result handler reads its cell
        /// list to find the chosen flag, and Dispose detaches the handler from it.
        /// </summary>
        private SimpleImageTextlineViewModelResultParameter _simpleImageTextlineViewModelResultParameter;
        /// <summary>
        /// Supplied through Prepare and may be null, hence the null-conditional call when
        /// registration succeeds.
        /// </summary>
        private RegistrationViewModelResultParameter _registrationViewModelResultParameter;
        
        public RegistrationViewModel(IUserAuthenticationService authenticationService, IMvxExtendedNavigationService navigationService, IApplicationConfiguration applicationConfiguration)
        {
            Guard.NotNull(authenticationService, nameof(authenticationService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));

            _authenticationService = authenticationService;
            _navigationService = navigationService;
            _applicationConfiguration = applicationConfiguration;
            Title = Strings.ViewRegistration;

            // Runs in the constructor, so a calling code, flag and entry Condition are already set
            // before the view binds.
            CreateDefaultMobileNumberProperties();
        }

        public override void Prepare(RegistrationViewModelResultParameter parameter)
        {
            base.Prepare(parameter);
            _registrationViewModelResultParameter = parameter;
        }

        public IMvxAsyncCommand SignUpCommand
        {
            get { return _signUpCommand ??= new MvxAsyncCommand(SignUp); }
        }

        public IMvxAsyncCommand ShowMobileNumberPhoneRegionsCommand
        {
            get { return _showMobilePhoneNumberRegions ??= new MvxAsyncCommand(ShowMobilePhoneNumberRegions); }
        }

        public IMvxCommand OpenPrivacyAgreementCommand
        {
            get { return _openPrivacyCommand ??= new MvxAsyncCommand(OpenPrivacy); }
        }

        public IMvxInteraction<string> AuthenticationCallFinishedInteraction
        {
            get { return _registrationCallFinishedInteraction; }
        }

        public NameEntryViewModel<Email> EmailEntry
        {
            get { return _emailEntry; }
        }

        public NameEntryViewModel<Password> PasswordEntry
        {
            get { return _passwordEntry; }
        }

        public ConditionalNameEntryViewModel<MobileNumberWithoutCountry, int> MobileNumberEntry
        {
            get { return _mobileNumberEntry; }
        }

        public string AgreementButtonText
        {
            get
            {
                return Strings.AgreePrivacy;
            }
        }

        public string RepeatedPassword
        {
            get
            {
                return _repeatedPassword;
            }
            set
            {
                SetProperty(ref _repeatedPassword, value);
                // Revalidation starts only once an error is showing. The message therefore does
                // not appear while the user is typing the first time, and it clears as soon as the
                // two texts match.
                if (RepeatedPasswordError != null)
                {
                    ValidateRepeatedPassword();
                }
            }
        }

        public string RepeatedEmail
        {
            get
            {
                return _repeatedEmail;
            }
            set
            {
                SetProperty(ref _repeatedEmail, value);
                if (RepeatedEmailError != null)
                {
                    ValidatedRepeatedEmail();
                }
            }
        }

        public string RepeatedPasswordError
        {
            get
            {
                return _repeatedPasswordError;
            }
            private set
            {
                SetProperty(ref _repeatedPasswordError, value);
            }
        }

        public string RepeatedEmailError
        {
            get
            {
                return _repeatedEmailError;
            }
            private set
            {
                SetProperty(ref _repeatedEmailError, value);
                if (RepeatedEmailError != null)
                {
                    ValidatedRepeatedEmail();
                }
            }
        }

        public string MobileNumberError
        {
            get
            {
                return _mobilePhoneNumberError;
            }
            set
            {
                SetProperty(ref _mobilePhoneNumberError, value);
                // HasMobileNumberError is derived from this value and is raised on every set, even
                // when the value did not change.
                RaisePropertyChanged(nameof(HasMobileNumberError));
            }
        }

        public bool HasMobileNumberError
        {
            get
            {
                return MobileNumberError != null;
            }
        }

        public bool AcceptedPrivacyAgreement
        {
            get
            {
                return _acceptedPrivacyAgreement;
            }
            set
            {
                SetProperty(ref _acceptedPrivacyAgreement, value);
                // As with the repeated fields, an error that is already showing is rechecked on
                // each change, so it disappears as soon as the box is ticked.
                if (HasPrivacyAgreementError)
                {
                    ValidatePrivacyAgreement();
                }
            }
        }

        public string PrivacyAgreementError
        {
            get
            {
                return _privacyAgreementError;
            }
            set
            {
                if (SetProperty(ref _privacyAgreementError, value))
                {
                    RaisePropertyChanged(() => HasPrivacyAgreementError);
                }
            }
        }

        public bool HasPrivacyAgreementError
        {
            get
            {
                return PrivacyAgreementError != null;
            }
        }

        public bool Busy
        {
            get
            {
                return _busy;
            }
            set
            {
                SetProperty(ref _busy, value);
            }
        }

        public string MobilePhoneNumberRegionCode
        {
            get
            {
                return _mobilePhoneNumberRegionCode;
            }
            set
            {
                SetProperty(ref _mobilePhoneNumberRegionCode, value);
                // Keeps the mobile entry's Condition in step with the displayed code; for example,
                // "+49" becomes 49.
                MobileNumberEntry.Condition = ConvertToIntMobileNumberRegionCode(value);
            }
        }

        public ReadOnlyCollection<byte> Flag
        {
            get
            {
                return _flag;
            }
            set
            {
                SetProperty(ref _flag, value);
            }
        }

        /// <summary>
        /// Parses a code with a leading "+" into an int, e.g. "+49" trims to "49" and gives 49.
        /// Text such as "+4a" throws FormatException and a value beyond int.MaxValue throws
        /// OverflowException; both return _defaultRegionCode.
        /// </summary>
        public int ConvertToIntMobileNumberRegionCode(string regionCode)
        {
            try
            {
                var validRegionCode = regionCode;
                if (string.IsNullOrEmpty(regionCode))
                {
                    throw new ArgumentException($"{regionCode} is null");
                }
                return int.Parse(validRegionCode.TrimStart('+'), CultureInfo.InvariantCulture);
            }
            catch (ArgumentNullException)
            {
                return _defaultRegionCode;
            }
            catch (OverflowException)
            {
                return _defaultRegionCode;
            }
            catch (FormatException)
            {
                return _defaultRegionCode;
            }
        }

        private async Task SignUp()
        {
            // The non-short-circuit & operator runs every validator. All error messages are
            // therefore set in one pass, instead of stopping at the first failing field.
            if (EmailEntry.IsValid() & PasswordEntry.IsValid() & ValidateRepeatedPassword() & ValidatedRepeatedEmail() & ValidatePrivacyAgreement() & ValidateMobileNumber())
            {
                Busy = true;
                try
                {
                    // The mobile number is optional, so an empty entry sends an empty string.
                    // Otherwise the calling code is prefixed, e.g. "+49" and "1234" give
                    // "+491234".
                    var mobileNumberString = string.Empty;
                    if (!string.IsNullOrEmpty(MobileNumberEntry.Value))
                    {
                        mobileNumberString = MobilePhoneNumberRegionCode + (string)MobileNumberEntry.GetResult();
                    }

                    var responseCode = await _authenticationService.Register((string)EmailEntry.GetResult(), (string)PasswordEntry.GetResult(), mobileNumberString).ConfigureAwait(continueOnCapturedContext: false);
                    // Busy is cleared before the interaction is raised and the page closes; the
                    // finally block clears it again for the exception path.
                    Busy = false;
                    if (responseCode == ApiResponseCode.RegistrationSucceeded)
                    {
                        TriggerRegistrationCallFinished(Strings.RegistrationSuccess);
                        // On success the view is notified first, then the caller's result handler
                        // receives true, then the page closes. Any other response code shows its
                        // mapped message and the page stays open.
                        _registrationViewModelResultParameter?.RaiseResultEvent(true);
                        await _navigationService.Close(this).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    else
                    {
                        TriggerRegistrationCallFinished(ApiCodeMessageProvider.MessageForApiCode(responseCode));
                    }
                }
                catch (ApiCallException ex)
                {
                    // Only ApiCallException is turned into a message; other exceptions propagate
                    // from the command after finally resets Busy.
                    TriggerRegistrationCallFinished(UserfacingExceptions.Message(ex));
                }
                finally
                {
                    Busy = false;
                }
            }
        }

        private bool ValidateMobileNumber()
        {
            // An empty entry counts as valid and clears the error, which is what makes the number
            // optional. A null value is not equal to String.Empty and goes through IsValid.
            if (_mobileNumberEntry.Value == String.Empty)
            {
                MobileNumberError = null;
                return true;
            }

            if (_mobileNumberEntry.IsValid())
            {
                MobileNumberError = null;
            }
            else
            {
                MobileNumberError = _mobileNumberEntry.ErrorMessage;
            }

            return _mobileNumberEntry.IsValid();
        }

        private bool ValidatePrivacyAgreement()
        {
            if (AcceptedPrivacyAgreement)
            {
                PrivacyAgreementError = null;
            }
            else
            {
                PrivacyAgreementError = Strings.PrivacyAgreementError;
            }
            return AcceptedPrivacyAgreement;
        }

        private bool ValidateRepeatedPassword()
        {
            // Uses ordinal comparison, so any difference in case counts as a mismatch, and a null
            // repeat always fails.
            if (RepeatedPassword == null || !RepeatedPassword.Equals(_passwordEntry.Value, StringComparison.Ordinal))
            {
                // The backing field is written and the change raised directly, so the notification
                // fires on every validation even when the text is unchanged.
                _repeatedPasswordError = Strings.PasswordsNotIdenticalError;
                RaisePropertyChanged(() => RepeatedPasswordError);
                return false;
            }
            else
            {
                _repeatedPasswordError = null;
                RaisePropertyChanged(() => RepeatedPasswordError);
                return true;
            }
        }

        private bool ValidatedRepeatedEmail()
        {
            if (RepeatedEmail == null || !RepeatedEmail.Equals(EmailEntry.Value, StringComparison.Ordinal))
            {
                // Writing the field rather than the property bypasses the RepeatedEmailError
                // setter, which would call this method again for a non-null value.
                _repeatedEmailError = Strings.EmailNotIdenticalError;
                RaisePropertyChanged(() => RepeatedEmailError);
                return false;
            }
            else
            {
                _repeatedEmailError = null;
                RaisePropertyChanged(() => RepeatedEmailError);
                return true;
            }
        }

        private async Task OpenPrivacy()
        {
            try
            {
                var browserLaunchOptions = new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = Microsoft.Maui.Graphics.Color.FromInt(Colors.TorvitecBlue.ToArgb()),
                    PreferredControlColor = Microsoft.Maui.Graphics.Color.FromInt(Colors.White.ToArgb()),
                };

                // The privacy page address is the configured backend base URL followed by a fixed
                // path.
                await Browser.OpenAsync(new Uri(_applicationConfiguration.BackendApiBaseUrl.AbsoluteUri + @"/datenschutz"), browserLaunchOptions).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                // An unexpected error occurred. No browser may be installed on the device.
            }
        }

        private void TriggerRegistrationCallFinished(string message)
        {
            _registrationCallFinishedInteraction.Raise(message);
        }

        private async Task ShowMobilePhoneNumberRegions()
        {
            var regions = await _authenticationService.GetMobilePhoneCountryRegionCodesAsync();
            // A null region list from the service yields a null cell list here. Cells are sorted
            // by their text, so the index the picker reports back refers to this sorted order.
            var regionViewList = regions?.Select(c => new SimpleImageTextlineCellViewModel()
            {
                Image = new ReadOnlyCollection<byte>(c.Flag.ToList()),
                Textline = $"{c.CountryName} ({c.CountryCode})",
            })
             .OrderBy(c => c.Textline)
             .ToList();

            //Use textline to get the index in simpleImageTextlineViewModelResultParameter_ViewModelResultEvent
            _simpleImageTextlineViewModelResultParameter = new SimpleImageTextlineViewModelResultParameter();
            _simpleImageTextlineViewModelResultParameter.SimpleImageTextlineParameter = new SimpleImageTextlineParameter(Strings.CountryCodeSelection, regionViewList);
            _simpleImageTextlineViewModelResultParameter.ViewModelResultEvent += _simpleImageTextlineViewModelResultParameter_ViewModelResultEvent;

            // The selection arrives later through the ViewModelResultEvent handler, not as the
            // result of this await.
            await _navigationService.Navigate<SimpleImageTextlineOverviewViewModel, SimpleImageTextlineViewModelResultParameter>(_simpleImageTextlineViewModelResultParameter).ConfigureAwait(continueOnCapturedContext: false);
        }

        private void _simpleImageTextlineViewModelResultParameter_ViewModelResultEvent(object sender, SimpleImageTextlineResult countryCodeResult)
        {
            // A missing selection or empty text leaves the current code and flag unchanged.
            if (countryCodeResult == null || string.IsNullOrEmpty(countryCodeResult.TextResult))
            {
                return;
            }

            var viewModels = _simpleImageTextlineViewModelResultParameter.SimpleImageTextlineParameter.SimpleImageTextlineViewModels;

            // The code is the text between the first "(" and the first ")" of the cell text. For
            // example, "Name (49)" gives "49", which SetMobilePhoneNumberRegionCodeWithFlag turns
            // into "+49".
            var indexStart = countryCodeResult.TextResult.IndexOf("(");
            var indexEnd = countryCodeResult.TextResult.IndexOf(")");
            var regionCode = countryCodeResult.TextResult.Substring(indexStart + 1, indexEnd - indexStart - 1);

            //Index is given to get the flag image
            SetMobilePhoneNumberRegionCodeWithFlag(regionCode, viewModels[countryCodeResult.Index].Image);
        }

        private void CreateDefaultMobileNumberProperties()
        {
            // "de-DE" splits into "de" and "DE", giving "DE". A culture name without a region,
            // such as "de", has one element, so indexing [1] throws and the "DE" default stays.
            var currentRegion = "DE";
            try
            {
                currentRegion = Thread.CurrentThread.CurrentUICulture.Name.Split("-", StringSplitOptions.None)[1];
            }
            catch (Exception)
            {
            }

            // PhoneNumberUtil maps the region to its calling code. That code becomes the displayed
            // value and, through the setter, MobileNumberEntry.Condition.
            var phoneNumberUtil = MvvmCross.Mvx.IoCProvider.Resolve<PhoneNumbers.PhoneNumberUtil>();
            var countryCode = phoneNumberUtil.GetCountryCodeForRegion(currentRegion.ToUpperInvariant());
            var country = Country.Init().FirstOrDefault(arg => arg.CountryCode == currentRegion.ToUpperInvariant());
            var memoryStream = new MemoryStream();
            // The flag is loaded only when the region appears in Country.Init(); otherwise the
            // stream stays empty and an empty flag is set. The resource looked up is the lowercase
            // region plus ".svg.png", e.g. "de.svg.png".
            if (country != null)
            {
                using (Stream flagStream = GetEmbeddedResourceByFileExtension(currentRegion.ToLowerInvariant() + ".svg.png").OpenStream())
                {
                    flagStream.CopyTo(memoryStream);
                }
            }
            SetMobilePhoneNumberRegionCodeWithFlag(countryCode.ToString(), new ReadOnlyCollection<byte>(memoryStream.ToArray().ToList()));
            memoryStream.Close();
            memoryStream.Dispose();
        }

        private void SetMobilePhoneNumberRegionCodeWithFlag(string regionCode, ReadOnlyCollection<byte> flagImage)
        {
            // The code is always stored with a leading "+", which
            // ConvertToIntMobileNumberRegionCode strips again when the setter updates the entry's
            // Condition.
            MobilePhoneNumberRegionCode = $"+{regionCode}";
            Flag = new ReadOnlyCollection<byte>(flagImage);
        }

        private EmbeddedResource GetEmbeddedResourceByFileExtension(string fileExtension)
        {
            // Takes the first embedded resource whose name ends with a dot followed by the given
            // text, e.g. ".de.svg.png"; if none matches, InvalidImplementationException is thrown.
            var embeddedResb = EmbeddedResource.Finder.InAssembly(Assembly.GetExecutingAssembly()).WithFileExtension(fileExtension).All.FirstOrDefault(resource => resource.Name.EndsWith("." + fileExtension));
            if (embeddedResb == null)
            {
                throw new InvalidImplementationException($"Unable to find an embedded resource with name {fileExtension}.");
            }
            return embeddedResb;
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching the handler means the picker parameter no longer calls into this view
            // model once it is disposed.
            if (_simpleImageTextlineViewModelResultParameter != null)
            {
                _simpleImageTextlineViewModelResultParameter.ViewModelResultEvent -= _simpleImageTextlineViewModelResultParameter_ViewModelResultEvent;
                _simpleImageTextlineViewModelResultParameter = null;
            }

            base.Dispose(disposing);
        }
    }
}
