/*
 * Lets the user replace the stored mobile number. The constructor picks a default calling code and
 * flag from the UI culture, ShowMobileNumberPhoneRegionsCommand lets the user pick another country
 * on a separate page, and ChangeMobileNumberCommand sends the calling code plus the local number
 * to the authentication service. The calling code lives in MobilePhoneNumberRegionCode, whose
 * setter pushes its numeric value into MobileNumberEntry.Condition, so the entry is checked
 * against the currently chosen code. The country page returns its choice through an event on a
 * shared result parameter, which is unsubscribed when a usable result arrives or in Dispose.
 * Service outcomes reach the view through ChangeCallFinishedInteraction, while input problems land
 * in MobileNumberError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Reflection;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.SimpleImageTextline;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PhoneNumbers;

#nullable disable
namespace Torvitec.BleApp.Core.ViewModels
{
    public class ChangeMobileNumberViewModel : PageViewModel<string>
    {
        /// <summary>
        /// Fallback calling code returned by ConvertToIntMobileNumberRegionCode whenever the text
        /// can't be parsed.
        /// </summary>
        private const int _defaultRegionCode = 49;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IUserAuthenticationService _authenticationService;
        private bool _busy;
        private string _mobileNumberRegionCode;
        private string _mobileNumberError;
        private string _currentMobileNumber;
        private ReadOnlyCollection<byte> _flag;
        private IMvxAsyncCommand _changeMobileNumberCommand;
        private IMvxAsyncCommand _showMobilePhoneNumberRegions;
        /// <summary>
        /// Raised with a message for the view after each update attempt that ends in a response
        /// code or an ApiCallException.
        /// </summary>
        private readonly MvxInteraction<string> _changeCallFinishedInteraction = new MvxInteraction<string>();
        private readonly ConditionalNameEntryViewModel<MobileNumberWithoutCountry, int> _mobileNumberEntry = new ConditionalNameEntryViewModel<MobileNumberWithoutCountry, int>();
        /// <summary>
        /// Kept from opening the country page until its result arrives, so the handler can read the
        /// list it displayed and unsubscribe; null while no selection is pending.
        /// </summary>
        private SimpleImageTextlineViewModelResultParameter _simpleImageTextlineViewModelResultParameter;

        public ChangeMobileNumberViewModel(
          IMvxExtendedNavigationService navigationService,
          IUserAuthenticationService authenticationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService), null);
            Guard.NotNull(authenticationService, nameof(authenticationService), null);
            this._navigationService = navigationService;
            this._authenticationService = authenticationService;
            this.Title = Strings.ChangeMobileNumber;
            // Runs after the field initializers, so MobileNumberEntry already exists when the
            // region code setter writes its Condition.
            this.CreateDefaultMobileNumberProperties();
        }

        public IMvxAsyncCommand ChangeMobileNumberCommand
        {
            get
            {
                IMvxAsyncCommand changeMobileNumberCommand;
                // Created on first access and cached, so the view binds to the same command
                // instance each time.
                if((changeMobileNumberCommand = this._changeMobileNumberCommand) == null) changeMobileNumberCommand = this._changeMobileNumberCommand = new MvxAsyncCommand(new Func<Task>(this.ChangeMobileNumber), null, false);
                return changeMobileNumberCommand;
            }
        }

        public IMvxAsyncCommand ShowMobileNumberPhoneRegionsCommand
        {
            get
            {
                IMvxAsyncCommand mobilePhoneNumberRegions;
                if((mobilePhoneNumberRegions = this._showMobilePhoneNumberRegions) == null) mobilePhoneNumberRegions = this._showMobilePhoneNumberRegions = new MvxAsyncCommand(new Func<Task>(this.ShowMobilePhoneNumberRegions), null, false);
                return mobilePhoneNumberRegions;
            }
        }

        public IMvxInteraction<string> ChangeCallFinishedInteraction => _changeCallFinishedInteraction;

        public ConditionalNameEntryViewModel<MobileNumberWithoutCountry, int> MobileNumberEntry => this._mobileNumberEntry;

        public string MobilePhoneNumberRegionCode
        {
            get => this._mobileNumberRegionCode;
            set
            {
                this.SetProperty<string>(ref this._mobileNumberRegionCode, value, nameof(MobilePhoneNumberRegionCode));
                // Keeps the entry's condition in step with the code, e.g. "+49" becomes 49;
                // unparseable text falls back to the default.
                this.MobileNumberEntry.Condition = this.ConvertToIntMobileNumberRegionCode(value);
            }
        }

        public string MobileNumberError
        {
            get => this._mobileNumberError;
            set => this.SetProperty<string>(ref this._mobileNumberError, value, nameof(MobileNumberError));
        }

        public ReadOnlyCollection<byte> Flag
        {
            get => this._flag;
            set => this.SetProperty<ReadOnlyCollection<byte>>(ref this._flag, value, nameof(Flag));
        }

        public bool Busy
        {
            get => this._busy;
            set => this.SetProperty<bool>(ref this._busy, value, nameof(Busy));
        }

        public string CurrentMobileNumber
        {
            get => this._currentMobileNumber;
            set => this.SetProperty<string>(ref this._currentMobileNumber, value, nameof(CurrentMobileNumber));
        }

        public override void Prepare(string parameter)
        {
            base.Prepare(parameter);
            // The navigation parameter is the number currently on record; ChangeMobileNumber does
            // not read it when sending the new number.
            this.CurrentMobileNumber = parameter;
        }

        private async Task ShowMobilePhoneNumberRegions()
        {
            // A null list from the service still opens the selection page, with a null list of
            // rows.
            IList<MobileNumberCountrySelectorModel> countryRegionCodesAsync = await this._authenticationService.GetMobilePhoneCountryRegionCodesAsync();
            // Each row's text has the form "name (code)", which the result handler relies on to
            // extract the code again. Rows are sorted by that text, so result indexes refer to the
            // sorted order.
            List<SimpleImageTextlineCellViewModel> imageTextlineViewModels = countryRegionCodesAsync != null
                ? countryRegionCodesAsync.Select((MobileNumberCountrySelectorModel c) => new SimpleImageTextlineCellViewModel()
                {
                    Image = new ReadOnlyCollection<byte>(c.Flag.ToList()),
                    Textline = c.CountryName + " (" + c.CountryCode + ")"
                }).OrderBy(c => c.Textline).ToList()
                : null;
            this._simpleImageTextlineViewModelResultParameter = new SimpleImageTextlineViewModelResultParameter();
            this._simpleImageTextlineViewModelResultParameter.SimpleImageTextlineParameter = new SimpleImageTextlineParameter(Strings.CountryCodeSelection, imageTextlineViewModels);
            // The handler is attached before navigating, so it is in place before the selection
            // page can raise a result.
            this._simpleImageTextlineViewModelResultParameter.ViewModelResultEvent += new BaseViewModelResultParameter<SimpleImageTextlineResult>.ViewModelResultEventHandler(this._simpleImageTextlineViewModelResultParameter_ViewModelResultEvent);
            await this._navigationService.Navigate<SimpleImageTextlineOverviewViewModel, SimpleImageTextlineViewModelResultParameter>(this._simpleImageTextlineViewModelResultParameter, null, new CancellationToken()).ConfigureAwait(false);
        }

        private void _simpleImageTextlineViewModelResultParameter_ViewModelResultEvent(
          object sender,
          SimpleImageTextlineResult countryCodeResult)
        {
            // A missing or empty result applies nothing, and the subscription stays until the next
            // result or Dispose.
            if(countryCodeResult == null || string.IsNullOrEmpty(countryCodeResult.TextResult)) return;
            // The displayed list is read here because it is only reachable through the parameter,
            // which is cleared below.
            IList<SimpleImageTextlineCellViewModel> imageTextlineViewModels = this._simpleImageTextlineViewModelResultParameter.SimpleImageTextlineParameter.SimpleImageTextlineViewModels;
            int openingParenthesisIndex = countryCodeResult.TextResult.IndexOf("(");
            int closingParenthesisIndex = countryCodeResult.TextResult.IndexOf(")");
            // Takes the text between the first "(" and the first ")": for "Name (49)" the indexes
            // are 5 and 8, giving Substring(6, 2) = "49".
            string textResult = countryCodeResult.TextResult.Substring(openingParenthesisIndex + 1, closingParenthesisIndex - openingParenthesisIndex - 1);
            // Unsubscribes and drops the parameter so a selection is applied only once.
            this._simpleImageTextlineViewModelResultParameter.ViewModelResultEvent -= new BaseViewModelResultParameter<SimpleImageTextlineResult>.ViewModelResultEventHandler(this._simpleImageTextlineViewModelResultParameter_ViewModelResultEvent);
            this._simpleImageTextlineViewModelResultParameter = null;
            // The result index picks the flag from the same sorted list the page showed; the
            // helper adds the "+" to the extracted code.
            this.SetMobilePhoneNumberRegionCodeWithFlag(textResult, imageTextlineViewModels[countryCodeResult.Index].Image);
        }

        private void CreateDefaultMobileNumberProperties()
        {
            // Fallback when the culture name has no region part.
            string currentRegion = "DE";
            try
            {
                // For "de-DE" this yields "DE"; a neutral name such as "de" or the invariant
                // culture's empty name has no second part, so the index throws and "DE" stays.
                currentRegion = Thread.CurrentThread.CurrentUICulture.Name.Split("-")[1];
            }
            catch(Exception)
            {
            }
            // Maps the two-letter region to its calling code, e.g. "DE" to 49, using the
            // PhoneNumberUtil registered in the container.
            int countryCodeForRegion = Mvx.IoCProvider.Resolve<PhoneNumberUtil>().GetCountryCodeForRegion(currentRegion.ToUpperInvariant());
            Country country = Country.Init().FirstOrDefault<Country>(arg => arg.CountryCode == currentRegion.ToUpperInvariant());
            using(MemoryStream destination = new MemoryStream())
            {
                // Without a known Country the flag stays an empty byte collection; with one, a
                // missing "<region>.svg.png" resource makes GetEmbeddedResourceByFileExtension
                // throw from within the constructor.
                if(country != null)
                {
                    using(Stream stream = this.GetEmbeddedResourceByFileExtension(currentRegion.ToLowerInvariant() + ".svg.png").OpenStream())
                        stream.CopyTo(destination);
                }
                this.SetMobilePhoneNumberRegionCodeWithFlag(countryCodeForRegion.ToString(), new ReadOnlyCollection<byte>(destination.ToArray().ToList<byte>()));
                destination.Close();
                destination.Dispose();
            }
        }

        private void SetMobilePhoneNumberRegionCodeWithFlag(
          string regionCode,
          ReadOnlyCollection<byte> flagImage)
        {
            // Stores the code with a leading "+", e.g. "49" becomes "+49"; the property setter
            // then updates the entry's condition.
            this.MobilePhoneNumberRegionCode = "+" + regionCode;
            this.Flag = new ReadOnlyCollection<byte>(flagImage);
        }

        /// <summary>
        /// Strips leading "+" signs and parses the rest as an invariant-culture integer. Null or
        /// empty input, non-digits such as "+ab", and values beyond int range all return the
        /// default 49 instead of throwing.
        /// </summary>
        public int ConvertToIntMobileNumberRegionCode(string regionCode)
        {
            try
            {
                // Thrown only to reach the shared fallback in the catch below.
                if(string.IsNullOrEmpty(regionCode)) { throw new ArgumentNullException(nameof(regionCode), regionCode + " is null"); }
                 return int.Parse(regionCode.TrimStart('+'), CultureInfo.InvariantCulture);
            }
            catch(ArgumentNullException)
            {
                return ChangeMobileNumberViewModel._defaultRegionCode;
            }
            catch(OverflowException)
            {
                return ChangeMobileNumberViewModel._defaultRegionCode;
            }
            catch(FormatException)
            {
                return ChangeMobileNumberViewModel._defaultRegionCode;
            }
        }

        /// <summary>
        /// Searches this assembly's embedded resources for names ending in "." plus the given
        /// suffix, e.g. ".de.svg.png", and takes the first; no match throws
        /// InvalidImplementationException.
        /// </summary>
        private EmbeddedResource GetEmbeddedResourceByFileExtension(string fileExtension) => EmbeddedResource.Finder.InAssembly(Assembly.GetExecutingAssembly()).WithFileExtension(fileExtension).All.FirstOrDefault<EmbeddedResource>(resource => resource.Name.EndsWith("." + fileExtension)) ?? throw new InvalidImplementationException("Unable to find an embedded resource with name " + fileExtension + ".");

        private async Task ChangeMobileNumber()
        {
            // An invalid entry never reaches the service; its own error message is copied to
            // MobileNumberError instead.
            if(this._mobileNumberEntry.IsValid())
            {
                this.Busy = true;
                try
                {
                    string mobilePhoneNumber = string.Empty;
                    // An empty entry sends an empty string, without the calling code; otherwise
                    // the code is joined directly to the entered digits, e.g. "+49" followed by
                    // the local number.
                    if(!string.IsNullOrEmpty((string)this.MobileNumberEntry.GetResult()))
                        mobilePhoneNumber = this.MobilePhoneNumberRegionCode + (string)this.MobileNumberEntry.GetResult();
                    ApiResponseCode responseCode = await this._authenticationService.UpdateMobilePhoneNumberAsync(mobilePhoneNumber).ConfigureAwait(false);
                    this.Busy = false;
                    // Only RequestSucceeded closes the page; any other code keeps it open and
                    // shows the mapped message.
                    if(responseCode == ApiResponseCode.RequestSucceeded)
                    {
                        // Raised before the page closes, with the page title text as the message.
                        this.TriggerChangeMobileNumberExecuted(Strings.ChangeMobileNumber);
                        await this._navigationService.Close(this, new CancellationToken()).ConfigureAwait(false);
                    }
                    else
                        this.TriggerChangeMobileNumberExecuted(ApiCodeMessageProvider.MessageForApiCode(responseCode));
                }
                catch(ApiCallException ex)
                {
                    // Service failures surface as a message through the interaction, not as a
                    // field error.
                    this.Busy = false;
                    this.TriggerChangeMobileNumberExecuted(ex.Message);
                }
                catch(InvalidMobileNumberWithoutCountryException ex)
                {
                    // Number format problems raised while building or sending the number are shown
                    // at the field.
                    this.Busy = false;
                    this.MobileNumberError = ex.Message;
                }
                catch(Exception)
                {
                    // Any other failure is reported as a format error on the field.
                    this.Busy = false;
                    this.MobileNumberError = Strings.ErrorMobileNumberIncorrectFormat;
                }
            }
            else
                this.MobileNumberError = this._mobileNumberEntry.ErrorMessage;
        }

        private void TriggerChangeMobileNumberExecuted(string message) => this._changeCallFinishedInteraction.Raise(message);

        protected override void Dispose(bool disposing)
        {
            // Still set when the selection page never delivered a usable result; unsubscribing
            // keeps a late result from reaching a disposed instance.
            if(this._simpleImageTextlineViewModelResultParameter != null)
            {
                this._simpleImageTextlineViewModelResultParameter.ViewModelResultEvent -= new BaseViewModelResultParameter<SimpleImageTextlineResult>.ViewModelResultEventHandler(this._simpleImageTextlineViewModelResultParameter_ViewModelResultEvent);
                this._simpleImageTextlineViewModelResultParameter = null;
            }
            base.Dispose(disposing);
        }
    }
}
