/*
 * Collects a name and an optional validity window for a new key on an appliance, creates the key
 * through the key chain service, and then either closes the page or goes on to share the key.
 * Prepare takes the appliance and the single-usage flag from the passed parameter. Both share
 * commands validate the input first and create the key only while _key is still Empty, so a retry
 * after a later failure reuses the created key. ShareNow checks the key contingent, then
 * DoShareKeyAsync either opens the two-factor share screen, whose result event drives the actual
 * share, or calls that same handler directly. Failures from any step are shown through
 * FailureMessage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.Extensions.System;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.MvvmCross;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Commands.CommandOptions;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions.System;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class CreateUserKeyViewModel : PageViewModel<KeyCreationResultParameter>, IHasCancelCommand
    {
        // Single usage keys (one time keys) are valid for 1 month
        private int SingleUsageKeyValidity = 1;
        private readonly IKeyChainService _keyChainService;
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IKeyContingentService _keyContingentService;
        private IAppliance _appliance;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IKeyStorageService _keyStorageService;

        private ApplianceDetailViewModel _parent;
        /// <summary>
        /// Empty marks "no key created yet"; ShareLater and ShareNow compare against it so that
        /// repeated taps or retries don't create a second key.
        /// </summary>
        private AuthenticationKey _key = AuthenticationKey.Empty;
        private IKeyInfoCollection _collection;

        private NameEntryViewModel<KeyName> _keyNameEntry = new();
        private bool _restrictTimeSpan;
        private bool _restrictSingleUsage;
        /// <summary>
        /// The default window runs from Today() to seven days later; the times are filled in by the
        /// constructor.
        /// </summary>
        private DateOnly _fromDate = default(DateOnly).Today();
        private TimeOnly _fromTime;
        private DateOnly _toDate = default(DateOnly).Today().AddDays(7);
        private TimeOnly _toTime;
        private bool _busy;
        private bool _instantSharingAvailable;
        private string? _failureMessage;
        private IMvxAsyncCommand? _shareLaterCommand;
        private IMvxAsyncCommand? _shareNowCommand;
        private ICommand? _cancelCommand;
        private KeyShareResultParameter? _keyShareResultParameter;
        private KeyCreationResultParameter? _keyCreationResultParameter;

		public CreateUserKeyViewModel(
			IKeyChainService keyChainService,
			IMvxIoCProvider iocProvider,
			IUserDialogs userDialogs,
			IKeyContingentService keyContingentService,
			IMvxExtendedNavigationService navigationService,
			IKeyStorageService keyStorageService)
		{
			Guard.NotNull(keyChainService, nameof(keyChainService));
			Guard.NotNull(iocProvider, nameof(iocProvider));
			Guard.NotNull(userDialogs, nameof(userDialogs));
			Guard.NotNull(keyContingentService, nameof(keyContingentService));
			Guard.NotNull(navigationService, nameof(navigationService));
			Guard.NotNull(keyStorageService, nameof(keyStorageService));

			_keyChainService = keyChainService;
			_iocProvider = iocProvider;
			_userDialogs = userDialogs;
			_keyContingentService = keyContingentService;
			_navigationService = navigationService;
			_keyStorageService = keyStorageService;

            var now = DateTime.Now;
            // Both times start at the current hour and minute with seconds dropped, so the default
            // window spans exactly seven days, for example from 14:05 today to 14:05 a week later.
            _fromTime = _toTime = new TimeOnly(now.Hour, now.Minute);
		}

        public override void Prepare(KeyCreationResultParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
			_keyCreationResultParameter = parameter;

            _appliance = parameter.KeyCreationParameter.Appliance;

            // A one-time key type only preselects the single-usage flag; RestrictSingleUsage keeps
            // a public setter, and its current value is what validation and key creation read.
            if (parameter.KeyCreationParameter.KeyType == KeyType.ONE_TIME_KEY)
            {
                _restrictSingleUsage = true;
                Title = Strings.DeviceAddOneTimeKeyTitle;
            }
            else
            {
                _restrictSingleUsage = false;
                Title = Strings.DeviceAddUserKeyTitle;
            }
            
            // ShareNow clears this flag in its finally block, so it is set back to true here and
            // again each time the view appears.
            InstantSharingAvailable = true;
        }

        public override void ViewAppeared()
	    {
		    base.ViewAppeared();
		    InstantSharingAvailable = true;
	    }

        public NameEntryViewModel<KeyName> KeyNameEntry => _keyNameEntry;

        public bool RestrictTimeSpan
        {
            get => _restrictTimeSpan;
            set => SetProperty(ref _restrictTimeSpan, value);
        }

        public bool RestrictSingleUsage
        {
            get => _restrictSingleUsage;
            set => SetProperty(ref _restrictSingleUsage, value);
        }

        public DateOnly RestrictFromDate
        {
            get => _fromDate;
            set => SetProperty(ref _fromDate, value);
        }

        public TimeOnly RestrictFromTime
        {
            get => _fromTime;
            set => SetProperty(ref _fromTime, value);
        }

        public DateOnly RestrictToDate
        {
            get => _toDate;
            set => SetProperty(ref _toDate, value);
        }

        public TimeOnly RestrictToTime
        {
            get => _toTime;
            set => SetProperty(ref _toTime, value);
        }

        public bool Busy
        {
            get => _busy;
            private set
            {
                // NotBusy is computed from the same _busy field, so its change notification has to
                // be raised here by hand.
                if (SetProperty(ref _busy, value))
                    RaisePropertyChanged(() => NotBusy);
            }
        }

        public bool NotBusy
        {
            get => !_busy;
            // Writes the inverted value into the same field that Busy uses.
            private set => SetProperty(ref _busy, !value);
        }

        public bool InstantSharingAvailable
        {
            get => _instantSharingAvailable;
            private set => SetProperty(ref _instantSharingAvailable, value);
        }

        public bool PropertyHasRestriction(string propertyName)
        {
            // Only the two date properties report a restriction; the time properties never do.
            return propertyName.Equals(nameof(RestrictFromDate)) || propertyName.Equals(nameof(RestrictToDate));
        }

        public string? FailureMessage
        {
            get => _failureMessage;
            set
            {
                if (SetProperty(ref _failureMessage, value))
                    RaisePropertyChanged(() => IsFailure);
            }
        }

        /// <summary>
        /// Any non-null message counts as a failure; ValidateInputValues resets it to null before
        /// each attempt.
        /// </summary>
        public bool IsFailure => _failureMessage != null;

        /// <summary>
        /// Each command is created on first access and cached in its field.
        /// </summary>
        public IMvxAsyncCommand ShareLaterCommand => _shareLaterCommand ??= new MvxAsyncCommand(ShareLater);
        
        public IMvxAsyncCommand ShareNowCommand => _shareNowCommand ??= new MvxAsyncCommand(ShareNow);
        
        public ICommand CancelCommand => _cancelCommand ??= new MvxCommand(TriggerCancel);

        private async Task ShareLater()
        {
            // Invalid input returns before Busy is set, leaving the failure message from
            // validation on screen.
            if (!ValidateInputValues(out var name, out var validFrom, out var validTo))
                return;

            Busy = true;

            AuthenticationKey? createdKey = null;
            try
            {
                var showToastAfterNavigation = false;
                // If key creation succeeded but closing failed on an earlier try, this is skipped
                // and no toast is shown on the retry.
                if(_key == AuthenticationKey.Empty)
                {
                    createdKey = await CreateNewUserKeyAsync(name, validFrom, validTo).ConfigureAwait(false);
                    _key = createdKey;

                    showToastAfterNavigation = true;
                }

                await _navigationService.Close(this).ConfigureAwait(false);
				// The result event is raised with true only once Close has completed without
				// throwing.
				_keyCreationResultParameter?.RaiseResultEvent(true);

                // The toast appears only when this call created the key, and only after the page
                // has closed and 300 ms have passed.
                if (showToastAfterNavigation)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(300d)).ConfigureAwait(false);
                    _userDialogs.Toast(Strings.KeyCreatedMessage);
                }
            }
            catch (Exception ex)
            {
                // The finally block resets Busy, so the user can retry with the already stored
                // key.
                FailureMessage = UserfacingExceptions.AppendMessage(Strings.KeyUserkeyCreateFailed, ex);
            }
            finally
            {
                Busy = false;
            }
        }

        private async Task ShareNow()
        {
            if (!ValidateInputValues(out var name, out var validFrom, out var validTo))
                return;
            
            Busy = true;
            
            AuthenticationKey? createdKey = null;
            
            try
            {
                if(_key == AuthenticationKey.Empty)
                {
                    createdKey = await CreateNewUserKeyAsync(name, validFrom, validTo).ConfigureAwait(false);
                    _key = createdKey;

                    // Here the toast is shown at once because the page stays open while sharing
                    // continues.
                    _userDialogs.Toast(Strings.KeyCreatedMessage);
                }

                // The contingent check uses the stored key, so it also runs for a key created on
                // an earlier attempt.
                var isContingentAvailable = await _keyContingentService.IsContingentAvailableToShareKeyAsync(_key).ConfigureAwait(false);
                if (!isContingentAvailable)
                {
                    // The OK button, labelled with the contingent title, navigates to
                    // KeyContingentViewModel; the cancel button, labelled with the default OK
                    // text, only dismisses the dialog.
                    var alertConfig = new ConfirmConfig()
                        .SetMessage(Strings.KeycontingentInsufficient)
                        .SetOkText(Strings.KeycontingentTitle)
                        .SetCancelText(ConfirmConfig.DefaultOkText)
                        .SetAction(shouldNavigate =>
                        {
                            if (shouldNavigate) _navigationService.Navigate<KeyContingentViewModel>();
                        });
                    _userDialogs.Confirm(alertConfig);
                    
                    // Returning here still runs the finally block, which resets Busy.
                    InstantSharingAvailable = false;
                    return;
                }

                await DoShareKeyAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                FailureMessage = UserfacingExceptions.AppendMessage(Strings.KeyUserkeyCreateFailed, ex);
                Busy = false;
            }
            finally
            {
                // The finally block disables instant sharing after every attempt that passed
                // validation, success included; only Prepare and ViewAppeared turn it back on.
                Busy = false;
                InstantSharingAvailable = false;
            }
        }

        /// <summary>
        /// Rebuilds the key info collection for the appliance on every call, so the handler can
        /// look up the key's name from current data.
        /// </summary>
        private async Task DoShareKeyAsync()
        {
            Busy = true;

            var keys = _keyChainService.KeysForDevice(_appliance);
            var infos = _keyStorageService.LoadInfosForKeys(_appliance.DeviceId, keys);
            _collection = new KeyInfoCollection(keys, infos);
			_collection.InfoKeySummary(_key);

			// Sharing needs a root key among the device's keys, and a user, one-time or guest
			// key. Otherwise it throws, and ShareNow shows the exception as a failure
			// message.
			var ownKeyExists = _collection.Any(k => k.Type == KeyType.ROOT_KEY);
			var allowSharing = _key.Type == KeyType.USER_KEY
				|| _key.Type == KeyType.ONE_TIME_KEY
				|| _key.Type == KeyType.GUEST_KEY;

			if (!allowSharing || !ownKeyExists)
                throw new InvalidOperationException("The represented key can't be shared");

            KeyShareResult? keyShareResultEvent = null;

            // The handler is subscribed before navigating so that the share screen's result
            // triggers the share; the handler itself or TriggerCancel removes the subscription
            // again.
            if (BuildConfigurations.ConfigEnable2FA)
            {
				_keyShareResultParameter = new();
                _keyShareResultParameter.ViewModelResultEvent += KeyShareResult_ViewModelResultEvent;
                await _navigationService.Navigate<KeyShareViewModel, KeyShareResultParameter>(_keyShareResultParameter).ConfigureAwait(false);
            }
            else
	        {
				// Without two-factor authentication, a result with 2FA off and no configuration is
				// passed straight to the handler, so both branches share one sharing path.
				keyShareResultEvent = new KeyShareResult(false, null);
				KeyShareResult_ViewModelResultEvent(this, keyShareResultEvent);
	        }
        }
        
        /// <summary>
        /// Because this is async void, every exception is caught here and shown through
        /// FailureMessage rather than reaching the caller. A null result returns without closing or
        /// sharing.
        /// </summary>
        private async void KeyShareResult_ViewModelResultEvent(object sender, KeyShareResult result)
        {
	        if (result is null)
	        {
		        return;
	        }
            
			try
            {
                var keyName = _collection.GetName(_key);
                // The share command is built from a child container holding this key, its name and
                // the appliance, so those values are what its constructor resolves.
                var iocProvider = _iocProvider.CreateChildContainer();
                iocProvider.RegisterSingleton(_key);
                iocProvider.RegisterSingleton(keyName);
                iocProvider.RegisterSingleton<IAppliance>(_appliance);

                var shareCommand = iocProvider.IoCConstruct<ShareKeyAsyncCommand>();
                if (result.TwoFactorAuthenticationEnabled)
                {
                    // When 2FA is enabled the configuration is assumed to be non-null.
                    shareCommand.SetTwoFactorAuthentication(result.Configuration!);
                }

                // Unsubscribing here stops a later result from running the share a second time.
                if (_keyShareResultParameter != null)
                {
                    _keyShareResultParameter.ViewModelResultEvent -= KeyShareResult_ViewModelResultEvent;
                    _keyShareResultParameter = null;
                }
                await _navigationService.Close(this).ConfigureAwait(false);
				_keyCreationResultParameter?.RaiseResultEvent(true);

                // The share command runs only after this page has closed, the result event has
                // been raised and a further 500 ms have passed.
                await Task.Delay(500).ConfigureAwait(false);

                await shareCommand.ExecuteAsync(new ShareDialogPositionOptions()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                FailureMessage = UserfacingExceptions.AppendMessage(Strings.KeyUserkeyCreateFailed, ex);
            }
            finally
            {
                Busy = false;
            }
        }
        
        private async Task<AuthenticationKey> CreateNewUserKeyAsync(
			KeyName keyName,
			DateTime validFrom,
			DateTime validTo)
		{
			// With this build option on, a name ending in "#" creates ten keys: "Guest#" yields
			// "Guest#0" up to "Guest#9", and only the last created key is returned and stored.
			if (BuildConfigurations.ConfigKeyCreationAllowMultiples)
            {
				var keyNameStr = keyName.ToString();
				if (keyNameStr.EndsWith("#", StringComparison.Ordinal))
				{
					AuthenticationKey? key = null;
					for (var i = 0; i < 10; i++)
					{
						keyName = $"{keyNameStr}{i}";
						key = await _keyChainService.CreateNewUserKeyAsync(_appliance, keyName, validFrom, validTo, RestrictSingleUsage).ConfigureAwait(false);
					}
					return key;
				}
			}

			// Every created key uses the current RestrictSingleUsage value, whatever key type
			// Prepare received.
			return await _keyChainService.CreateNewUserKeyAsync(_appliance, keyName, validFrom, validTo, RestrictSingleUsage);
		}

		private bool ValidateInputValues(out KeyName keyName, out DateTime validFrom, out DateTime validTo)
		{
			FailureMessage = null;
			// The non-short-circuit & runs both checks even when the name is invalid, so a date
			// error is still reported in the same pass.
			return ValidateKeyName(out keyName)
		        & ValidateValidityRange(out validFrom, out validTo);
		}

        private bool ValidateKeyName(out KeyName keyName)
        {
            // On an invalid entry keyName is left null and false is returned.
            keyName = null;
            if (!_keyNameEntry.IsValid())
                return false;

            keyName = _keyNameEntry.GetResult();
            return true;
        }

        /// <summary>
        /// Picks the validity range in one of three ways: the user's window, one month from now for
        /// unrestricted single-usage keys, or the unlimited range. Each case ends with the
        /// to-after-from check.
        /// </summary>
        private bool ValidateValidityRange(out DateTime validFrom, out DateTime validTo)
        {
            validTo = validFrom = DateTime.MinValue;
            if (RestrictTimeSpan)
            {
                // Restricted keys do have a concrete time range
                validFrom = _fromDate.ToDateTime(_fromTime);
                validTo = _toDate.ToDateTime(_toTime);

                // Only the end has to lie in the future; a start in the past is accepted.
                if (validTo < DateTime.Now)
                {
                    FailureMessage = Strings.KeyDaterestrictionInpast;
                    return false;
                }

                if (RestrictSingleUsage)
                {
                    // For a restricted single-usage key, the start must be no more than one month
                    // from now. The end must be no more than one month after the start: a start at
                    // 10:00 on the 5th allows an end up to 10:00 on the 5th of the next month.
                    if (validFrom > DateTime.Now.AddMonths(SingleUsageKeyValidity))
                    {
                        // validFrom too far in future
                        FailureMessage = Strings.KeyDaterestrictionOnetimeMustStartInAMonth;
                        return false;
                    }
                    
                    if (validTo > validFrom.AddMonths(SingleUsageKeyValidity))
                    {
                        // validTo too far in the future
                        FailureMessage = Strings.KeyDaterestrictionOnetimeToLong;
                        return false;
                    }
                }
            }
            else if (RestrictSingleUsage)
            {
                // One time keys have next month as max. data
                validFrom = DateTime.Now;
                // An unrestricted single-usage key is valid from this moment for one month.
                validTo = validFrom.AddMonths(SingleUsageKeyValidity);
            }
            else
            {
                // unlimited keys
                validFrom = KeyCollection.UnlimitedValidity.From;
                validTo = KeyCollection.UnlimitedValidity.Until;
            }

            // This applies to all three cases; an end equal to the start is rejected as well.
            if (validTo <= validFrom)
            {
                FailureMessage = Strings.KeyDaterestrictionToafterfrom;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the lower date bound for a field: the to-date may not fall before the from-date,
        /// and the from-date may not fall before today.
        /// </summary>
        public DateOnly FromFieldRestriction(string dateType) 
        { 
            if (dateType.Equals(nameof(RestrictToDate))) 
                return RestrictFromDate; 
            
            return default(DateOnly).Today(); 
        } 
        
        /// <summary>
        /// Gives the upper date bound, matching the checks in ValidateValidityRange at day level.
        /// For single-usage keys the from-date is limited to one month from today and the to-date
        /// to one month after the from-date. Otherwise, and for any other field name, the limit is
        /// ten years after the from-date.
        /// </summary>
        public DateOnly ToFieldRestriction(string dateType) 
        { 
            if (RestrictSingleUsage) 
            { 
                if (dateType.Equals(nameof(RestrictFromDate))) 
                   return default(DateOnly).Today().AddMonths(SingleUsageKeyValidity); 
                else if (dateType.Equals(nameof(RestrictToDate))) 
                    return RestrictFromDate.AddMonths(SingleUsageKeyValidity); 
            } 
             
            return RestrictFromDate.AddYears(10); 
        }

        private void TriggerCancel()
        {
			// The pending 2FA subscription is dropped so that a late result from the share screen
			// can't share a key after cancelling.
			if (_keyShareResultParameter != null)
			{
				_keyShareResultParameter.ViewModelResultEvent -= KeyShareResult_ViewModelResultEvent;
				_keyShareResultParameter = null;
			}
			
	        // Cancelling still reports true to the caller. Close is started without awaiting it,
	        // so any failure there goes unobserved.
	        _keyCreationResultParameter?.RaiseResultEvent(true);
            _ = _navigationService.Close(this);
        }
    }
}
