/*
 * Lets the user name a new admin access key for an appliance, create it, and either close the
 * screen or share the key at once. Prepare supplies the appliance and the parent's result
 * parameter. Both commands validate the name entry first and create a key through the key chain
 * service only while no key is held yet. The share path checks the key contingent, builds a key
 * info collection, optionally goes through a two-factor screen, and runs a share command after
 * this screen has closed. Busy and InstantSharingAvailable drive the UI and are reset in finally
 * blocks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SAL.BlueConnect.API.Keys;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Commands.CommandOptions;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Receives a KeyCreationResultParameter in Prepare and reports back to the parent through its
    /// RaiseResultEvent. CancelCommand satisfies IHasCancelCommand.
    /// </summary>
    public class CreateAdminKeyViewModel : PageViewModel<KeyCreationResultParameter>, IHasCancelCommand
    {
        #region Fields

        private readonly IKeyChainService _keyChainService;
        private readonly IUserDialogs _userDialogs;
        private readonly IKeyContingentService _keyContingentService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IKeyStorageService _keyStorageService;
        private readonly IMvxIoCProvider _iocProvider;

        /// <summary>
        /// Set only in Prepare and read by every command, so Prepare must run before any command
        /// executes.
        /// </summary>
        private IAppliance _appliance;
        private NameEntryViewModel<KeyName> _keyNameEntry = new NameEntryViewModel<KeyName>();
        private bool _busy;
        /// <summary>
        /// Stays Empty until ShareNow assigns the created key. ShareLater never stores its key
        /// here. Example: ShareNow creates the key, the contingent is too low, and the user then
        /// taps ShareLater; the key is not created again and no toast is shown.
        /// </summary>
        private AuthenticationKey _key = AuthenticationKey.Empty;
        private bool _instantSharingAvailable;
        private string _failureMessage;

        private IMvxAsyncCommand _shareLaterCommand;
        private IMvxAsyncCommand _shareNowCommand;
        private ICommand _cancelCommand;

        /// <summary>
        /// Built in DoShareKeyAsync and read by the result handler to look up the key's name, so
        /// the handler depends on DoShareKeyAsync having run first.
        /// </summary>
        private IKeyInfoCollection _collection;
        private KeyCreationResultParameter _keyCreationResultParameter;

        /// <summary>
        /// Replaced by a fresh instance on the two-factor path and set to null once its result is
        /// handled or the screen is cancelled.
        /// </summary>
        private KeyShareResultParameter _keyShareResultParameter = new KeyShareResultParameter();

        #endregion Fields

        #region Constructor

        public CreateAdminKeyViewModel(
            IKeyChainService keyChainService,
            IUserDialogs userDialogs,
            IKeyContingentService keyContingentService,
            IMvxExtendedNavigationService navigationService,
            IKeyStorageService keyStorageService,
            IMvxIoCProvider iocProvider)
        {
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(keyContingentService, nameof(keyContingentService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(keyStorageService, nameof(keyStorageService));
            Guard.NotNull(iocProvider, nameof(iocProvider));

            _keyChainService = keyChainService;
            _userDialogs = userDialogs;
            _keyContingentService = keyContingentService;
            _navigationService = navigationService;
            _keyStorageService = keyStorageService;
            _iocProvider = iocProvider;

            Title = Strings.DeviceAddAdminKeyTitle;
        }

        #endregion Constructor

        #region Public

        /// <summary>
        /// The parameter must be non-null, and its ApplianceParameter is dereferenced without a
        /// further check.
        /// </summary>
        public override void Prepare(KeyCreationResultParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            _appliance = parameter.ApplianceParameter.Appliance;
            _keyCreationResultParameter = parameter;
            InstantSharingAvailable = true;
        }

        /// <summary>
        /// ShareNow turns sharing off after each attempt, so coming back from the key contingent
        /// screen turns it on again.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // enable sharing after returning from KeycontingentView
            InstantSharingAvailable = true;
        }

        #endregion Public

        #region Properties

        public NameEntryViewModel<KeyName> KeyNameEntry => _keyNameEntry;

        /// <summary>
        /// Busy and NotBusy share the _busy field. Change for NotBusy is raised only when the
        /// stored value actually changed.
        /// </summary>
        public bool Busy
        {
            get => _busy;
            private set
            {
                if (SetProperty(ref _busy, value))
                    RaisePropertyChanged(() => NotBusy);
            }
        }

        public bool NotBusy
        {
            get => !_busy;
            // Writes the inverted value into _busy. SetProperty raises change for NotBusy only,
            // not for Busy.
            private set => SetProperty(ref _busy, !value);
        }

        public bool InstantSharingAvailable
        {
            get => _instantSharingAvailable;
            private set => SetProperty(ref _instantSharingAvailable, value);
        }

        /// <summary>
        /// ValidateInputValues resets this to null, which clears IsFailure before each new attempt.
        /// </summary>
        public string FailureMessage
        {
            get => _failureMessage;
            set
            {
                if (SetProperty(ref _failureMessage, value))
                    RaisePropertyChanged(() => IsFailure);
            }
        }

        public bool IsFailure => _failureMessage != null;

        #endregion Properties

        #region Commands

        /// <summary>
        /// The commands are created lazily on first access and reused after that.
        /// </summary>
        public IMvxAsyncCommand ShareLaterCommand => _shareLaterCommand ??=
            new MvxAsyncCommand(ShareLater);

        public IMvxAsyncCommand ShareNowCommand => _shareNowCommand ??=
            new MvxAsyncCommand(ShareNow);

        public ICommand CancelCommand => _cancelCommand ??= new MvxCommand(TriggerCancel);

        /// <summary>
        /// Creates the key if needed, closes this screen, reports success to the parent and then
        /// shows a toast. Input that fails validation returns before Busy is set.
        /// </summary>
        private async Task ShareLater()
        {
            if (!ValidateInputValues(out var keyName))
                return;

            Busy = true;

            try
            {
                var showToastAfterNavigation = false;

                if (_key == AuthenticationKey.Empty)
                {
                    await _keyChainService.CreateNewAdminAccessKeyAsync(_appliance, keyName)
                                      .ConfigureAwait(false);

                    showToastAfterNavigation = true;
                }

                // Closing happens before the result event is raised, so the parent sees the result
                // after this screen is gone.
                await _navigationService.Close(this).ConfigureAwait(false);

                _keyCreationResultParameter?.RaiseResultEvent(true);

                // Give the app the chance to close/navigate before triggering the toast
                if (showToastAfterNavigation)
                {
                    // The toast is shown only for a key created in this call. It waits 300 ms so
                    // the toast appears on the screen that follows.
                    await Task.Delay(TimeSpan.FromMilliseconds(300)).ConfigureAwait(false);

                    _userDialogs.Toast(Strings.KeyCreatedMessage, null);
                }
            }
            catch (Exception e)
            {
                FailureMessage = UserfacingExceptions.AppendMessage(Strings.KeyUserkeyCreateFailed, e);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Creates the key once and keeps it in _key, so a retry after topping up the contingent
        /// shares the same key.
        /// </summary>
        private async Task ShareNow()
        {
            if (!ValidateInputValues(out var keyName))
                return;

            Busy = true;
            AuthenticationKey createdKey = null;

            try
            {
                if (_key == AuthenticationKey.Empty)
                {
                    createdKey = await _keyChainService.CreateNewAdminAccessKeyAsync(_appliance, keyName)
                                                        .ConfigureAwait(false);

                    _key = createdKey;
                    _userDialogs.Toast(Strings.KeyCreatedMessage, null);
                }

                // When the contingent is insufficient, the share is not attempted. The user is
                // asked instead whether to open the key contingent screen.
                if (!await _keyContingentService.IsContingentAvailableToShareKeyAsync(_key).ConfigureAwait(false))
                {
                    InstantSharingAvailable = false;
                    // The OK button carries the contingent title and leads to navigation. The
                    // cancel button uses the default OK text and only dismisses the dialog.
                    ConfirmConfig config = new ConfirmConfig()
                                           .SetMessage(Strings.KeycontingentInsufficient)
                                           .SetOkText(Strings.KeycontingentTitle)
                                           .SetCancelText(ConfirmConfig.DefaultOkText)
                                           .SetAction(shouldNavigate =>
                                           {
                                               if (shouldNavigate)
                                                   _ = _navigationService.Navigate<KeyContingentViewModel>();
                                           });

                    // Confirm is not awaited, so the finally block runs while the dialog is still
                    // open.
                    _userDialogs.Confirm(config);
                }
                else
                {
                    await DoShareKeyAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                FailureMessage = UserfacingExceptions.AppendMessage(Strings.KeyUserkeyCreateFailed, e);
            }
            finally
            {
                // Sharing is disabled after every attempt, whatever the outcome. ViewAppeared
                // turns it on again.
                Busy = false;
                InstantSharingAvailable = false;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for keys that can't be shared. ShareNow catches it and
        /// shows the message.
        /// </summary>
        private async Task DoShareKeyAsync()
        {
            Busy = true;

            // The device's keys are paired with their stored infos so that the name can be looked
            // up later.
            var keyCollection = _keyChainService.KeysForDevice(_appliance);
            var infos = _keyStorageService.LoadInfosForKeys(_appliance.DeviceId, keyCollection);

            _collection = new KeyInfoCollection(keyCollection, infos);

            _collection.InfoKeySummary(_key);

            var hasUserKey = _collection.Any(k => k.Type == KeyType.USER_KEY);
            // Example: a ROOT_ACCESS_KEY passes only when the collection also holds at least one
            // USER_KEY.
            var isAuthenticationKey = _key.Type == KeyType.ROOT_KEY || _key.Type == KeyType.ROOT_ACCESS_KEY;
            var isUserKey = _key.Type == KeyType.USER_KEY;

            // Only root, root-access and user keys can be shared, and only if the collection holds
            // at least one user key. The exception reaches the catch in ShareNow.
            if (!((isAuthenticationKey || isUserKey) && hasUserKey))
                throw new InvalidOperationException("The represented key can't be shared");

            // if 2FA is disabled we go straight into sharing
            KeyShareResult result = null;

            // With two-factor enabled, the handler runs when KeyShareViewModel raises its result.
            // Otherwise it is called directly with two-factor off and no configuration.
            if (BuildConfigurations.ConfigEnable2FA)
            {
                _keyShareResultParameter = new KeyShareResultParameter();
                _keyShareResultParameter.ViewModelResultEvent += KeyShareResult_ViewModelResultEvent;

                _ = await _navigationService.Navigate<KeyShareViewModel,
                                                      KeyShareResultParameter>(_keyShareResultParameter)
                                            .ConfigureAwait(false);
            }
            else
            {
                result = new KeyShareResult(false, null);
                KeyShareResult_ViewModelResultEvent(this, result);
            }
        }

        /// <summary>
        /// An async void handler cannot pass exceptions to its caller, so all failures are caught
        /// here. A null result returns without resetting Busy.
        /// </summary>
        private async void KeyShareResult_ViewModelResultEvent(object sender, KeyShareResult result)
        {
            if (result == null)
                return;

            try
            {
                var name = _collection.GetName(_key);

                // The registrations below go into a child container so the key, name and appliance
                // used for this share remain in that child.
                IMvxIoCProvider iocProvider = _iocProvider.CreateChildContainer();

                // Registrieren des AuthenticationKeys im Container
                // (damit wird beim Instanziieren des Commands der Konstruktor Parameter gefüllt)
                iocProvider.RegisterSingleton(_key);
                iocProvider.RegisterSingleton(name);
                iocProvider.RegisterSingleton(_appliance);

                var command = iocProvider.IoCConstruct<ShareKeyAsyncCommand>();

                // The two-factor configuration is applied only when the result reports it enabled.
                if (result.TwoFactorAuthenticationEnabled)
                    command.SetTwoFactorAuthentication(result.Configuration);

                // Detaching first prevents a second result from starting another share.
                _keyShareResultParameter.ViewModelResultEvent -= KeyShareResult_ViewModelResultEvent;
                _keyShareResultParameter = null;

                await _navigationService.Close(this).ConfigureAwait(false);

                // report success/failure to the parent viewmodel to have a valid back state
                _keyCreationResultParameter?.RaiseResultEvent(true);

                // Waits 500 ms after closing before the share dialog opens.
                await Task.Delay(500).ConfigureAwait(false);
                await command.ExecuteAsync(new ShareDialogPositionOptions()).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                FailureMessage = UserfacingExceptions.AppendMessage(Strings.KeyUserkeyCreateFailed, e);
            }
            finally
            {
                Busy = false;
                InstantSharingAvailable = false;
            }
        }

        /// <summary>
        /// Returns false with a null name when the entry is invalid, and has already cleared any
        /// previous failure message.
        /// </summary>
        private bool ValidateInputValues(out KeyName keyName)
        {
            keyName = null;
            FailureMessage = null;

            if (!_keyNameEntry.IsValid())
                return false;

            keyName = _keyNameEntry.GetResult();

            return true;
        }

        #endregion Commands

        #region Navigation

        /// <summary>
        /// Detaches the two-factor result handler so a late result can't start a share after
        /// cancelling. It reports true to the parent just as the success paths do.
        /// </summary>
        private void TriggerCancel()
        {
            if (_keyShareResultParameter != null)
            {
                _keyShareResultParameter.ViewModelResultEvent -= KeyShareResult_ViewModelResultEvent;
                _keyShareResultParameter = null;
            }

            // report success/failure to the parent viewmodel to have a valid back state
            _keyCreationResultParameter?.RaiseResultEvent(true);

             // Close is not awaited here.
             _navigationService.Close(this);
        }

        #endregion Navigation
    }
}
