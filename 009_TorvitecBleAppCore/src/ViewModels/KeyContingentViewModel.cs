/*
 * Backs a page that shows how many keys the user has left and lists in-app products for buying
 * more. Prepare loads the product list once, and each ViewAppeared subscribes to two messenger
 * messages and reloads the key counts. ViewDisappeared undoes this by disconnecting billing,
 * disposing both subscriptions and tearing down the wait timer. A key-contingent-changed message
 * reloads the counts and may offer a login popup. A purchase-state message drives a "waiting for
 * purchased keys" indicator that a one-shot five-second timer keeps visible. The commands either
 * raise interactions for the view to handle or navigate to other pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.Services.HelpDesk;
using Torvitec.BleApp.Core.Views;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Plugin.InAppBilling;
using Timer = System.Timers.Timer;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class KeyContingentViewModel : PageViewModel
    {
        private readonly IKeyContingentService _keyContingentService;
        private readonly IInAppBilling _inAppBilling;
        private readonly IMvxLanguageBinder _textProvider;
        private readonly ILogger _logger;
        private readonly IUserDialogs _userDialogs;
        private readonly IMissingLoginService _missingLoginService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IUserAuthenticationService _authenticationService;
        private readonly IMvxMessenger _messageBus;
        private readonly IUserHelpService _userHelpService;
        private readonly IApplicationConfiguration _applicationConfiguration;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IPurchaseItemService _purchaseItemService;
        private readonly IPurchasesService _purchasesService;

        /// <summary>
        /// Loading is set while products are fetched and Standby once that ends; Busy and BusyLabel
        /// map Purchasing as well.
        /// </summary>
        protected enum ViewState
        {
            Loading,
            Standby,
            Purchasing
        }

        private ViewState _state;

        /// <summary>
        /// Busy and BusyLabel are both computed from _state, so they are re-announced here, and
        /// only when SetProperty reports an actual change.
        /// </summary>
        protected ViewState State
        {
            get { return _state; }
            set
            {
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(() => Busy);
                    RaisePropertyChanged(() => BusyLabel);
                }
            }
        }

        private IDisposable _keyContingentChangedMessageSubscription;
        private IDisposable _productPurchasedMessageSubscription;
        private string _errorMessage;
        private uint _currentKeyContingentValue;
        private uint _allPurchasedKeysValue;
        private IList<ProductViewModel> _products;
        private bool _hasNoProducts;
        private bool _showWaitingForPurchasedKeys;
        /// <summary>
        /// Non-null only while a five-second wait is pending; ProductPurchased checks for null to
        /// tell whether a wait is still running.
        /// </summary>
        private Timer showWaitingForKeyTimer;
        /// <summary>
        /// True after a SUCCESS purchase message until a non-success one arrives; the timer handler
        /// reads it to decide whether the indicator may be hidden.
        /// </summary>
        private bool _InternalWaitingForKey;

        /// <summary>
        /// Raise on an interaction only notifies whatever the view has bound to the matching public
        /// Interaction property; the view model takes no other action for these three.
        /// </summary>
        private readonly MvxInteraction _showKeyInfoOnboardingInteraction = new MvxInteraction();

        private IMvxCommand _showKeyInfoOnboardingCommand;

        private readonly MvxInteraction _showRegistrationInfoOnboardingInteraction = new MvxInteraction();

        private IMvxCommand _showRegistrationInfoOnboardingCommand;

        private readonly MvxInteraction _showKeyProductValidationInteraction = new MvxInteraction();

        private IMvxCommand _showKeyProductValidationCommand;

        private IMvxCommand _inAppVerficationCommand;

        private System.Windows.Input.ICommand _showSupportCommand;

        /// <summary>
        /// Each dependency is rejected by Guard.NotNull before it is stored. textProvider and
        /// languageBinder share a type but have separate roles: textProvider serves busy labels,
        /// purchase error translation and product view models, while languageBinder formats the
        /// remaining-keys text.
        /// </summary>
        public KeyContingentViewModel(
            IKeyContingentService keyContingentService,
            IInAppBilling inAppBilling,
            IMvxLanguageBinder textProvider,
            IMvxMessenger messageBus,
            ILogger logger,
            IUserDialogs userDialogs,
            IUserAuthenticationService authenticationService,
            IMissingLoginService commonAppService,
            IMvxExtendedNavigationService navigationService,
            IUserHelpService userHelpService,
            IApplicationConfiguration applicationConfiguration,
            IMvxLanguageBinder languageBinder,
            IPurchasesService purchasesService,
            IPurchaseItemService purchaseItemService)
        {
            Guard.NotNull(keyContingentService, nameof(keyContingentService));
            Guard.NotNull(inAppBilling, nameof(inAppBilling));
            Guard.NotNull(textProvider, nameof(textProvider));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(authenticationService, nameof(authenticationService));
            Guard.NotNull(commonAppService, nameof(commonAppService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userHelpService, nameof(userHelpService));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(purchasesService, nameof(purchasesService));
            Guard.NotNull(purchaseItemService, nameof(purchaseItemService));

            _keyContingentService = keyContingentService;
            _inAppBilling = inAppBilling;
            _textProvider = textProvider;
            _logger = logger;
            _userDialogs = userDialogs;
            _authenticationService = authenticationService;
            _missingLoginService = commonAppService;
            _navigationService = navigationService;
            _messageBus = messageBus;
            _userHelpService = userHelpService;
            _applicationConfiguration = applicationConfiguration;
            _languageBinder = languageBinder;
            _purchasesService = purchasesService;
            _purchaseItemService = purchaseItemService;

            Title = Strings.KeycontingentTitle;
        }

        /// <summary>
        /// Any earlier subscription is disposed before subscribing again, so repeated appearances
        /// do not stack handlers. The tokens stay in fields so each subscription lives until
        /// ViewDisappeared disposes it.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            _keyContingentChangedMessageSubscription?.Dispose();
            _keyContingentChangedMessageSubscription = _messageBus.Subscribe<KeyContingentChangedMessage>(
                OnKeyContingentChangedMessage);

            _productPurchasedMessageSubscription?.Dispose();
            _productPurchasedMessageSubscription = _messageBus.Subscribe<ProductPurchaseStateMessage>(
                ProductPurchased);

            // Delibarately fire and forget
            LoadKeyContingentAsync().InterceptFailures();
        }

        /// <summary>
        /// Prepare runs before the view is shown, so products load once per view model, whereas key
        /// counts reload on every ViewAppeared.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            // Delibarately fire and forget
            LoadProductsAsync().InterceptFailures();
        }

        /// <summary>
        /// Stopping the timer and unhooking its handler keeps Elapsed from touching this view model
        /// after the page is gone. Nulling the field makes the next SUCCESS message start a fresh
        /// wait.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            // Delibarately fire and forget
            _inAppBilling.DisconnectAsync().InterceptFailures();

            _keyContingentChangedMessageSubscription.Dispose();
            _productPurchasedMessageSubscription.Dispose();

            if (showWaitingForKeyTimer != null)
            {
                showWaitingForKeyTimer.Stop();
                showWaitingForKeyTimer.Elapsed -= OnShowWaitingForKeyTimerElapsed;
                showWaitingForKeyTimer = null;
            }
        }

        /// <summary>
        /// The two counts are awaited one after the other. Each setter re-announces both
        /// description properties, so the remaining-keys text updates after each step.
        /// </summary>
        private async Task LoadKeyContingentAsync()
        {
            CurrentKeyContingentValue = await _keyContingentService.CalculateTotalContingentAsync()
                .ConfigureAwait(false);

            AllPurchasedKeysValue = await _purchasesService.GetCountOfAllPurchasedKeys().ConfigureAwait(false);
        }

        /// <summary>
        /// ErrorMessage is cleared first so an old error does not stay visible during a retry.
        /// Products are ordered by ascending MicrosPrice, the price times one million, so 990000
        /// (0.99) comes before 4990000 (4.99). On failure Products keeps its previous value. The
        /// finally block returns to Standby on success and on both error paths.
        /// </summary>
        private async Task LoadProductsAsync()
        {
            try
            {
                State = ViewState.Loading;
                ErrorMessage = null;

                _logger.LogTrace("Connecting to in app billing API…");

                var productInfos = await _keyContingentService.GetProductInfoAsync()
                    .ConfigureAwait(false);

                Products = productInfos
                    .OrderBy(product => product.MicrosPrice)
                    .Select(NewViewModelForProduct)
                    .ToList();
            }
            catch (InAppBillingPurchaseException exception)
            {
                // Billing exceptions carry a PurchaseError that can be localized, so they take
                // their own path; all other exceptions fall through to the generic user-facing
                // message below.
                _logger.LogWarning($"Failed to connect to in app billing API or load product infos: {exception}");
                SetErrorMessageFromPurchaseException(exception);
            }
            catch (Exception exception)
            {
                _logger.LogWarning($"Failed to connect to in app billing API or load product infos: {exception}");
                ErrorMessage = UserfacingExceptions.Message(exception);
            }
            finally
            {
                State = ViewState.Standby;
            }
        }

        private void TriggerShowKeyInfoOnboarding()
        {
            _showKeyInfoOnboardingInteraction.Raise();
        }

        private void TriggerShowRegistrationInfoOnboarding()
        {
            _showRegistrationInfoOnboardingInteraction.Raise();
        }

        private void TriggerShowKeyProductValidation()
        {
            _showKeyProductValidationInteraction.Raise();
        }

        /// <summary>
        /// Each command is created on first access and cached with ??=, so every binding receives
        /// the same instance.
        /// </summary>
        public IMvxCommand ShowKeyInfoOnboardingCommand
        {
            get
            {
                return _showKeyInfoOnboardingCommand ??=
                    new MvxCommand(TriggerShowKeyInfoOnboarding);
            }
        }

        public IMvxCommand ShowRegistrationInfoOnboardingCommand
        {
            get
            {
                return _showRegistrationInfoOnboardingCommand ??=
                    new MvxCommand(TriggerShowRegistrationInfoOnboarding);
            }
        }

        public IMvxCommand ShowKeyProductValidationCommand
        {
            get
            {
                return _showKeyProductValidationCommand ??=
                    new MvxCommand(TriggerShowKeyProductValidation);
            }
        }

        public System.Windows.Input.ICommand NavigateToSupportCommand
        {
            get { return _showSupportCommand ??= new MvxCommand(TriggerShowSupport); }
        }

        public System.Windows.Input.ICommand SetInAppVerificationCommand
        {
            get
            {
                return _inAppVerficationCommand ??=
                    new MvxCommand(TriggerSetVerification);
            }
        }

        public IMvxInteraction ShowKeyInfoOnboardingInteraction
        {
            get { return _showKeyInfoOnboardingInteraction; }
        }

        public IMvxInteraction ShowRegistrationInfoOnboardingInteraction
        {
            get { return _showRegistrationInfoOnboardingInteraction; }
        }

        public IMvxInteraction ShowKeyProductValidationInteraction
        {
            get { return _showKeyProductValidationInteraction; }
        }

        /// <summary>
        /// True in Loading or Purchasing, false in Standby.
        /// </summary>
        public bool Busy => _state is ViewState.Loading or ViewState.Purchasing;

        /// <summary>
        /// Read straight from configuration on each access; nothing here raises a change
        /// notification for it.
        /// </summary>
        public bool InAppVerificationActive
        {
            get
            {
                return _applicationConfiguration.InAppVerificationActive;
            }
        }

        /// <summary>
        /// Standby yields null, so no label text is shown while idle; the other two states return
        /// localized texts.
        /// </summary>
        public string BusyLabel
        {
            get
            {
                return _state switch
                {
                    ViewState.Standby => null,
                    ViewState.Loading => _textProvider.GetText("keycontingent_loadingproducts"),
                    ViewState.Purchasing => _textProvider.GetText("keycontingent_purchasing"),
                    _ => null
                };
            }
        }

        /// <summary>
        /// Both null and an empty string count as no error; the ErrorMessage setter re-announces
        /// this property.
        /// </summary>
        public bool HasErrorMessage => !string.IsNullOrEmpty(_errorMessage);

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (SetProperty(ref _errorMessage, value))
                {
                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        /// <summary>
        /// Both descriptions depend on this value, so they are re-announced whenever it changes.
        /// </summary>
        public uint CurrentKeyContingentValue
        {
            get { return _currentKeyContingentValue; }
            private set
            {
                if (SetProperty(ref _currentKeyContingentValue, value))
                {
                    RaisePropertyChanged(() => CurrentKeyContingentDescription);
                    RaisePropertyChanged(() => RemainingPurchasedKeysDescription);
                }
            }
        }

        /// <summary>
        /// With no purchased keys the text is the literal "0". Otherwise the current and total
        /// counts are passed to the localized "keycontingent_remaining" text, e.g. 3 and 10.
        /// </summary>
        public string RemainingPurchasedKeysDescription
        {
            get
            {
                if (AllPurchasedKeysValue != 0)
                {
                    return _languageBinder.GetText("keycontingent_remaining", CurrentKeyContingentValue, AllPurchasedKeysValue);
                }

                return "0";
            }
        }

        /// <summary>
        /// Changes here also affect both descriptions, so the same two notifications are raised as
        /// for the current count.
        /// </summary>
        public uint AllPurchasedKeysValue
        {
            get { return _allPurchasedKeysValue; }
            private set
            {
                if (SetProperty(ref _allPurchasedKeysValue, value))
                {
                    RaisePropertyChanged(() => CurrentKeyContingentDescription);
                    RaisePropertyChanged(() => RemainingPurchasedKeysDescription);
                }
            }
        }

        /// <summary>
        /// Only zero selects the empty text; any positive count selects the available text.
        /// </summary>
        public string CurrentKeyContingentDescription => CurrentKeyContingentValue != 0
            ? Strings.KeycontingentAvailable
            : Strings.KeycontingentEmpty;

        /// <summary>
        /// HasNoProducts is recomputed only when a different list instance is assigned; an empty
        /// list sets it to true.
        /// </summary>
        public IList<ProductViewModel> Products
        {
            get { return _products; }
            private set
            {
                if (SetProperty(ref _products, value))
                {
                    HasNoProducts = _products.Count == 0;
                }
            }
        }

        public bool HasNoProducts
        {
            get { return _hasNoProducts; }
            set { SetProperty(ref _hasNoProducts, value); }
        }

        /// <summary>
        /// Written by ProductPurchased and by the timer's Elapsed handler.
        /// </summary>
        public bool ShowWaitingForPurchasedKeys
        {
            get { return _showWaitingForPurchasedKeys; }
            private set
            {
                if (SetProperty(ref _showWaitingForPurchasedKeys, value))
                {
                    RaisePropertyChanged(() => ShowWaitingForPurchasedKeys);
                }
            }
        }

        /// <summary>
        /// Copies the key-type help items into an ObservableCollection and pairs them with the page
        /// title, the next, previous and cancel labels, and the two colours that the onboarding
        /// page receives.
        /// </summary>
        public async Task<OnboardingViewModelParameter> GetOnboardingKeyInformationAsync()
        {
            Guard.NotNull(_userHelpService, nameof(_userHelpService));

            var onboardingItems = await _userHelpService
                .CreateKeyTypeInformationAsync().ConfigureAwait(false);

            return new OnboardingViewModelParameter(
                Strings.OnboardingKeyInfoMainpageTitle,
                new System.Collections.ObjectModel.ObservableCollection<OnboardingItemViewModel>(onboardingItems),
                Strings.CommonNext,
                Strings.CommonPrevious,
                Strings.CommonCancel,
                Colors.TorvitecOrange, Colors.TorvitecBlue);
        }

        /// <summary>
        /// Same shape as the key-information parameter, but filled with account help items and the
        /// helpdesk account title.
        /// </summary>
        public async Task<OnboardingViewModelParameter> GetOnboardingRegistrationInformationAsync()
        {
            Guard.NotNull(_userHelpService, nameof(_userHelpService));
            var onboardingItems = await _userHelpService
                .CreateAccountHelpInformationAsync().ConfigureAwait(false);

            return new OnboardingViewModelParameter(
                Strings.OnboardingHelpdeskAccountInformationMainTitle,
                new System.Collections.ObjectModel.ObservableCollection<OnboardingItemViewModel>(onboardingItems),
                Strings.CommonNext,
                Strings.CommonPrevious,
                Strings.CommonCancel,
                Colors.TorvitecOrange, Colors.TorvitecBlue);
        }

        /// <summary>
        /// Builds the onboarding parameter first, because navigation needs it as its argument.
        /// </summary>
        public async Task ShowKeyInfoOnboardingAsync()
        {
            var onboardingParameters = await GetOnboardingKeyInformationAsync().ConfigureAwait(false);

            await _navigationService.Navigate<OnboardingViewModel, OnboardingViewModelParameter>(onboardingParameters).ConfigureAwait(false);
        }

        public async Task ShowRegistrationInfoOnboardingAsync()
        {
            var onboardingParameters = await GetOnboardingRegistrationInformationAsync().ConfigureAwait(false);

            await _navigationService.Navigate<OnboardingViewModel, OnboardingViewModelParameter>(onboardingParameters).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the purchase item list without any parameter.
        /// </summary>
        public async Task ShowKeyProductValidationAsync()
        {
            await _navigationService.Navigate<PurchaseItemListViewModel>().ConfigureAwait(false);
        }

        private void TriggerShowSupport()
        {
            _navigationService.Navigate<SupportRequestViewModel>();
        }

        /// <summary>
        /// Both tasks start without being awaited, so the reload and the login check run
        /// concurrently; InterceptFailures catches failures from either.
        /// </summary>
        private void OnKeyContingentChangedMessage(KeyContingentChangedMessage message)
        {
            LoadKeyContingentAsync().InterceptFailures();
            OnGetNewKeyContingent().InterceptFailures();
        }

        /// <summary>
        /// Errors that the translation marks as not displayable clear the message, so
        /// HasErrorMessage becomes false rather than showing raw text.
        /// </summary>
        private void SetErrorMessageFromPurchaseException(InAppBillingPurchaseException ex)
        {
            var translatedPurchaseError = new Localization.TranslatedPurchaseError(ex.PurchaseError, _textProvider);
            ErrorMessage = translatedPurchaseError.IsDisplayable
                ? translatedPurchaseError.ErrorMessage
                : null;
        }

        /// <summary>
        /// Every product view model gets the same service, text provider and messenger as this
        /// page.
        /// </summary>
        private ProductViewModel NewViewModelForProduct(InAppBillingProduct product)
        {
            return new ProductViewModel(
                product,
                _keyContingentService,
                _textProvider,
                _messageBus);
        }

        /// <summary>
        /// SUCCESS shows the indicator and restarts the five-second wait. Any other state clears
        /// the waiting flag, but hides the indicator at once only if no timer is running; otherwise
        /// the Elapsed handler hides it. Example: SUCCESS at 0 s and a failure at 2 s keep the
        /// indicator on until 5 s. With SUCCESS alone, the indicator stays on after 5 s until a
        /// non-success message arrives.
        /// </summary>
        private void ProductPurchased(ProductPurchaseStateMessage message)
        {
            if (message.PurchaseState == Messages.PurchaseState.SUCCESS)
            {
                ShowWaitingForPurchasedKeys = true;
                _InternalWaitingForKey = true;
                StartWaitingForKeyTimer();
            }
            else
            {
                _InternalWaitingForKey = false;

                if (showWaitingForKeyTimer == null)
                {
                    ShowWaitingForPurchasedKeys = false;
                }
            }
        }

        /// <summary>
        /// Any pending timer is stopped and unhooked first, so at most one wait is active and each
        /// SUCCESS restarts the full window.
        /// </summary>
        private void StartWaitingForKeyTimer()
        {
            if (showWaitingForKeyTimer != null)
            {
                showWaitingForKeyTimer.Stop();
                showWaitingForKeyTimer.Elapsed -= OnShowWaitingForKeyTimerElapsed;
            }

            // this events may take a little longer (latency for the push events on iOS devices)
            showWaitingForKeyTimer = new Timer(5000);
            showWaitingForKeyTimer.Elapsed += OnShowWaitingForKeyTimerElapsed;
            // With AutoReset false the timer fires Elapsed once, five seconds after Start.
            showWaitingForKeyTimer.AutoReset = false;
            showWaitingForKeyTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. The indicator is hidden only
        /// if no SUCCESS is still pending. Then the timer is stopped, unhooked and nulled so
        /// ProductPurchased sees that no wait is running.
        /// </summary>
        private void OnShowWaitingForKeyTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (!_InternalWaitingForKey)
            {
                ShowWaitingForPurchasedKeys = false;
            }

            showWaitingForKeyTimer.Stop();
            showWaitingForKeyTimer.Elapsed -= OnShowWaitingForKeyTimerElapsed;
            showWaitingForKeyTimer = null;
        }

        /// <summary>
        /// The popup appears only when the user is not logged in and the missing-login service says
        /// it should be shown. result first holds "not logged in" and is then overwritten by the
        /// service's answer, so a logged-in user never reaches that query.
        /// </summary>
        private async Task OnGetNewKeyContingent()
        {
            var result = !await _authenticationService.IsLoggedIn().ConfigureAwait(false);

            if (result)
            {
                result = await _missingLoginService.ShouldShowMissingLoginPopup().ConfigureAwait(false);
            }

            if (result)
            {
                // The login button's action opens the login page.
                void YesAction()
                {
                    _navigationService.Navigate<LoginViewModel>();
                }

                // Receives the "don't show again" choice from the popup and passes it to the
                // service without awaiting the save.
                void DontShowAgainAction(bool dontShowPopUpAgain)
                {
                    _missingLoginService.SaveDontShowMissingLoginPopupAsync(dontShowPopUpAgain);
                }

                // The popup gets title, text, the login and confirm labels, the login action, null
                // as the sixth argument, and the don't-show-again callback.
                await _navigationService
                    .Navigate<PopUpViewModel, PopupConfigParameter>(
                        new PopupConfigParameter(
                            Strings.KeycontingentMissingLoginTitle,
                            Strings.KeycontingentMissingLoginText,
                            Strings.Login,
                            Strings.CommonConfirm,
                            YesAction,
                            null,
                            DontShowAgainAction)).ConfigureAwait(false);
            }
        }

        private void TriggerSetVerification()
        {
        }
    }
}
