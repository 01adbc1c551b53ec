/*
 * Presents one authentication key of an appliance as a list item and runs the user's actions on
 * it: renaming, sharing, blocking and removing. The static factory reads the key's name and
 * summary from a key info collection and resolves services from the IoC provider. It also sets
 * which actions are enabled, based on the key type and on whether the collection holds a root key
 * that is valid now. Views raise the interactions to confirm a block or to prompt for a name, then
 * invoke the async commands. Failures reach the user through the error interaction. Successful
 * shares, renames and removals are reported to the parent detail view model, and share-state
 * updates from outside rewrite the share text and can switch sharing off again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Commands.CommandOptions;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core;
using Torvitec.Core.Input;
using Torvitec.Core.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// View model for a Key
    /// </summary>
    public class KeyItemViewModel : BaseItemViewModel
    {
        /// <summary>
        /// Raised by TriggerBlockKey so the view can ask for confirmation before it executes
        /// BlockKeyCommand.
        /// </summary>
        private readonly MvxInteraction _blockKeyInteraction = new MvxInteraction();
        /// <summary>
        /// Failures in blocking, sharing and renaming that this class catches or detects are raised
        /// here as a title and message pair, for the view to display.
        /// </summary>
        private readonly MvxInteraction<ErrorMessage> _errorOccurredInteraction = new MvxInteraction<ErrorMessage>();
        private readonly IKeyContingentService _keyContingentService;
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IKeyChainService _keyChainService;
        private readonly IKeyStorageService _keyStorageService;
        private readonly IUserDialogs _userDialogs;
        private readonly MvxInteraction<string> _renameKeyInteraction = new MvxInteraction<string>();
        private readonly IAppliance _appliance;
        private readonly AuthenticationKey _key;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IMvxMessenger _messageBus;
        private readonly IMvxLanguageBinder _languageBinder;

        /// <summary>
        /// Parent detail view model that owns the key list. It performs removals and is told about
        /// renames and completed shares. Dispose sets it to null.
        /// </summary>
        private Torvitec.BleApp.Core.ViewModels.TabOverview.ApplianceDetailViewModel _parent;
        private string _name;
        private bool _busy;
        private ICommand _triggerBlockKeyCommand;
        private IMvxAsyncCommand _blockKeyCommand;
        private IMvxAsyncCommand<ShareDialogPositionOptions> _shareKeyCommand;
        private UserAccessLevelItemViewModel _keyAccessLevelInformation;
        /// <summary>
        /// Written only by UpdateShareState. RemoveOrBlockKey compares it with the unshared text to
        /// choose between plain removal and blocking on the device.
        /// </summary>
        private string _shareState;
        private string _lastShareTimeValue;
        /// <summary>
        /// Kept after construction so ResolveShareState can recompute CanShareKey when a share ran
        /// into an activation timeout.
        /// </summary>
        private bool _hasValidRootKey;
        private bool _keyIsAlreadeyShared;
        private ICommand _triggerRenameKeyCommand;
        private IMvxAsyncCommand<string> _setKeyNameCommand;
        private IMvxAsyncCommand _removeThisKeyCommand;
        /// <summary>
        /// Stored by DoShareKeyAsync because the share itself runs later in the result event
        /// handler, which has no parameter for these options.
        /// </summary>
        private ShareDialogPositionOptions _shareDialogPositionOptions;
        /// <summary>
        /// Result parameter handed to the two-factor share page. It is held so its event can be
        /// detached once a result has been handled, or on dispose.
        /// </summary>
        private KeyShareResultParameter _keyShareResultParameter;

        /// <summary>
        /// Read on every access, so dates are formatted in the UI culture current at formatting
        /// time, not at construction.
        /// </summary>
        private System.Globalization.CultureInfo Culture => System.Globalization.CultureInfo.CurrentUICulture;

        private System.Globalization.DateTimeFormatInfo Format => Culture.DateTimeFormat;

        /// <summary>
        /// Created a view model for the given key
        /// </summary>
        /// <param name="iocProvider">IoC provider to construct required services (probably injected in later versions)</param>
        /// <param name="appliance">Appliance the key has to work within</param>
        /// <param name="key">Associated key</param>
        /// <param name="collection">Key info collection to retrieve information about key</param>
        /// <param name="parent">Parent view model instance</param>
        /// <param name="navigationService">navigation service</param>
        /// <param name="languageBinder">language binder</param>
        public static KeyItemViewModel ForKey(
            IMvxIoCProvider iocProvider,
            IAppliance appliance,
            AuthenticationKey key,
            IKeyInfoCollection collection,
            Torvitec.BleApp.Core.ViewModels.TabOverview.ApplianceDetailViewModel parent,
            IMvxExtendedNavigationService navigationService,
            IMvxLanguageBinder languageBinder)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(key, nameof(key));
            Guard.NotNull(collection, nameof(collection));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(languageBinder, nameof(languageBinder));

            // The display name and the summary come from the collection, not from the key object
            // itself.
            string name = collection.GetName(key);
            KeySummary keySummary = collection.InfoKeySummary(key);
            IKeyChainService keyChainService = iocProvider.Resolve<IKeyChainService>();
            IKeyStorageService keyStorageService = iocProvider.Resolve<IKeyStorageService>();
            IUserDialogs userDialogs = iocProvider.Resolve<IUserDialogs>();
            IKeyContingentService keyContingentService = iocProvider.Resolve<IKeyContingentService>();
            IMvxMessenger messenger = iocProvider.Resolve<IMvxMessenger>();
            // User keys and one-time keys are the only blockable group, and root-access keys join
            // them only for sharing. With a valid root key present, a USER_KEY gets block, share
            // and share-state all true. A ROOT_ACCESS_KEY gets share and share-state but no block,
            // and a ROOT_KEY gets none of the three.
            bool isAuthOrServiceKey = key.Type == KeyType.USER_KEY || key.Type == KeyType.ONE_TIME_KEY;
            bool isLanKey = key.Type == KeyType.ROOT_ACCESS_KEY;
            // A key counts as valid root only if it is a root key valid at the current local
            // time. Without one, blocking and sharing are disabled for every key in the list.
            bool hasValidRootKey = collection.Any(k => k.Type == KeyType.ROOT_KEY && k.IsValid(DateTimeReference.Now.LocalDateTime));

            // The permission flags have private setters and are set in this initializer after the
            // constructor has run. Later, ResolveShareState is the only code shown that changes
            // CanShareKey.
            return new KeyItemViewModel(
                keyContingentService,
                iocProvider,
                keyChainService,
                keyStorageService,
                userDialogs,
                messenger,
                appliance,
                key,
                name,
                hasValidRootKey,
                keySummary,
                parent,
                navigationService,
                languageBinder)
            {
                CanBlockKey = isAuthOrServiceKey && hasValidRootKey,
                CanShareKey = (isAuthOrServiceKey || isLanKey) && hasValidRootKey,
                ShowKeyShareState = (isAuthOrServiceKey || isLanKey) && hasValidRootKey
            };
        }

        /// <summary>
        /// Private constructor, so instances come only from ForKey, which resolves the services and
        /// computes the root-key flag for it.
        /// </summary>
        private KeyItemViewModel(
            IKeyContingentService keyContingentService,
            IMvxIoCProvider iocProvider,
            IKeyChainService keyChainService,
            IKeyStorageService keyStorageService,
            IUserDialogs userDialogs,
            IMvxMessenger messageBus,
            IAppliance appliance,
            AuthenticationKey key,
            string name,
            bool hasValidRootKey,
            KeySummary keySummary,
            Torvitec.BleApp.Core.ViewModels.TabOverview.ApplianceDetailViewModel parent,
            IMvxExtendedNavigationService navigationService,
            IMvxLanguageBinder languageBinder)
        {
            Guard.NotNull(keyContingentService, nameof(keyContingentService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(keyStorageService, nameof(keyStorageService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));
            Guard.NotNull(name, nameof(name));
            Guard.NotNull(hasValidRootKey, nameof(hasValidRootKey));
            Guard.NotNull(keySummary, nameof(keySummary));
            Guard.NotNull(parent, nameof(parent));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(languageBinder, nameof(languageBinder));

            _keyContingentService = keyContingentService;
            _iocProvider = iocProvider;
            _keyChainService = keyChainService;
            _keyStorageService = keyStorageService;
            _userDialogs = userDialogs;
            _messageBus = messageBus;
            _appliance = appliance;
            _key = key;
            _navigationService = navigationService;

            Name = name;

            _hasValidRootKey = hasValidRootKey;

            _parent = parent;
            _languageBinder = languageBinder;

            // copy key summary props
            UsageInformation = keySummary.UsageInformation;
            ShowLimitations = keySummary.HasUsageInformation;
            DateValidityPrefix = keySummary.DateValidityPrefix;
            DateValidityDetail = keySummary.DateValidityDetail;
            ShowDate = keySummary.ShowDateSpan;
            IsInaccessible = keySummary.IsInaccessible;
            OverlayMessage = keySummary.InaccessabilityMessage;
            // The access level is wrapped in its own item view model, so the view can bind to it
            // as a nested item.
            KeyAccessLevelInformation = new UserAccessLevelItemViewModel(keySummary.AccessLevel);
        }

        /// <summary>
        /// Key name
        /// </summary>
        public string Name
        {
            get => _name;
            // SetProperty raises change notification, so bound labels follow a rename made by
            // DoSetKeyNameAsync.
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Usage information
        /// </summary>
        public string UsageInformation { get; private set; }

        /// <summary>
        /// Type of the key
        /// </summary>
        public KeyType KeyType => _key.Type;

        /// <summary>
        /// Prefix for the validity date e.g. "Valid until"
        /// </summary>
        public string DateValidityPrefix { get; private set; }
        /// <summary>
        /// Date validity detail
        /// </summary>
        public string DateValidityDetail { get; private set; }
        /// <summary>
        /// Indicates the date should be shown
        /// </summary>
        public bool ShowDate { get; private set; }
        /// <summary>
        /// Indicates the key is no longer accessable
        /// </summary>
        public bool IsInaccessible { get; private set; }
        /// <summary>
        /// Message to show over the entry when not usable any longer
        /// </summary>
        public string OverlayMessage { get; private set; }
        /// <summary>
        /// Indicates if there are any further information about usages and their limitations
        /// </summary>
        public bool ShowLimitations { get; private set; }

        /// <summary>
        /// Indicates whether the key can be blocked or not
        /// </summary>
        /// <remarks>
        /// Only <see cref="KeyType.USER_KEY"/> and <see cref="KeyType.ONE_TIME_KEY"/> keys can be blocked
        /// </remarks>
        public bool CanBlockKey { get; private set; }

        /// <summary>
        /// Indicates whether the key can be shared or not
        /// </summary>
        /// <remarks>
        /// Only <see cref="KeyType.USER_KEY"/>, <see cref="KeyType.ONE_TIME_KEY"/> and <see cref="KeyType.ROOT_ACCESS_KEY"/> keys can be shared
        /// </remarks>
        public bool CanShareKey { get; private set; }

        /// <summary>
        /// Indicates whether the key share state should be shown
        /// </summary>
        public bool ShowKeyShareState { get; private set; }

        /// <summary>
        /// State if key is busy with blocking or sharing procedure
        /// </summary>
        public bool Busy
        {
            // True while a block runs and while the share result is processed. TriggerBlockKey
            // ignores taps while it is set.
            get => _busy;
            private set => SetProperty(ref _busy, value);
        }

        /// <summary>
        /// access level information of this key
        /// </summary>
        public UserAccessLevelItemViewModel KeyAccessLevelInformation
        {
            get => _keyAccessLevelInformation;
            private set => SetProperty(ref _keyAccessLevelInformation, value);
        }

        /// <summary>
        /// Share state of the key in text form
        /// </summary>
        public string ShareState
        {
            get => _shareState;
            private set => SetProperty(ref _shareState, value);
        }


        /// <summary>
        /// Shows shared timestamp
        /// </summary>
        public string LastShareTimeValue
        {
            get => _lastShareTimeValue;
            private set => SetProperty(ref _lastShareTimeValue, value);
        }

        /// <summary>
        /// Indicates if key was already shared
        /// </summary>
        public bool KeyIsAlreadeyShared
        {
            get => _keyIsAlreadeyShared;
            private set => SetProperty(ref _keyIsAlreadeyShared, value);
        }

        /// <summary>
        /// Triggers blocking key
        /// </summary>
        public ICommand TriggerBlockKeyCommand =>
            _triggerBlockKeyCommand ?? (_triggerBlockKeyCommand = new MvxCommand(TriggerBlockKey));

        /// <summary>
        /// Interaction which indicates to block this key
        /// </summary>
        public IMvxInteraction BlockKeyInteraction => _blockKeyInteraction;

        /// <summary>
        /// Command to remove or block this key
        /// </summary>
        public IMvxAsyncCommand BlockKeyCommand => _blockKeyCommand ?? (_blockKeyCommand = new MvxAsyncCommand(RemoveOrBlockKey));

        /// <summary>
        /// Share key with other devices
        /// </summary>
        public IMvxAsyncCommand<ShareDialogPositionOptions> ShareKeyCommand => _shareKeyCommand ?? (_shareKeyCommand = new MvxAsyncCommand<ShareDialogPositionOptions>(DoShareKeyAsync));

        /// <summary>
        /// Remove this key
        /// </summary>
        public IMvxAsyncCommand RemoveThisKeyCommand => _removeThisKeyCommand ?? (_removeThisKeyCommand = new MvxAsyncCommand(DoRemoveThisKeyAsync));

        /// <summary>
        /// Indicates whether this instance represents the given key or not
        /// </summary>
        /// <remarks>We assume keys to be equal by checking their type and id for equalness</remarks>
        /// <param name="key">Key to check whether it is equal or not</param>
        public bool Represents(AuthenticationKey key)
        {
            // A null key never matches.
            if (key == null)
            {
                return false;
            }

            // Both type and id must match: two keys with the same id but different types are
            // treated as different keys.
            if (_key.Type.Equals(key.Type))
            {
                return _key.Id.Equals(key.Id);
            }

            return false;
        }

        /// <summary>
        /// Indicates if an error occurred for this view model
        /// </summary>
        public IMvxInteraction<ErrorMessage> ErrorOccurredInteraction => _errorOccurredInteraction;

        /// <summary>
        /// Update shared state
        /// </summary>
        public void UpdateShareState(IEnumerable<SharedKeyInformation> sharedKeyInformation)
        {
            // The argument may cover many keys, and only the entries for this key are used.
            Guard.NotNull(sharedKeyInformation, nameof(sharedKeyInformation));

            // The filter matches on id alone, not type. It is a deferred query, so each resolver
            // below enumerates it afresh.
            sharedKeyInformation = sharedKeyInformation.Where(info => info.KeyId == this._key.Id);
            // Computing the share state first can also reset CanShareKey as a side effect. The
            // second call sets KeyIsAlreadeyShared along with the time text.
            ShareState = ResolveShareState(sharedKeyInformation);
            LastShareTimeValue = ResolveLastShareString(sharedKeyInformation);
        }

        /// <summary>
        /// Triggers renaming the key
        /// </summary>
        public ICommand TriggerRenameKeyCommand => _triggerRenameKeyCommand ?? (_triggerRenameKeyCommand = new MvxCommand(TriggerRenameKey));

        /// <summary>
        /// Interaction to rename the key
        /// </summary>
        public IMvxInteraction<string> RenameKeyInteraction => _renameKeyInteraction;

        /// <summary>
        /// Changes keys name to the given new one
        /// </summary>
        public IMvxAsyncCommand<string> SetKeyNameCommand => _setKeyNameCommand ?? (_setKeyNameCommand = new MvxAsyncCommand<string>(DoSetKeyNameAsync));

        private void TriggerBlockKey()
        {
            // While a block or share is in progress, the confirmation is not shown, so a second
            // block cannot be started from the trigger.
            if (!Busy)
            {
                _blockKeyInteraction.Raise();
            }
        }

        /// <summary>
        /// Brackets the work in device-interaction start and end messages, so subscribers know a
        /// device action is running. The finally block sends the end message even when the work
        /// throws.
        /// </summary>
        private async Task RemoveOrBlockKey(CancellationToken cancellationToken)
        {
            _messageBus.Publish<DeviceInteractionMessage>(new DeviceInteractionMessage(this, true));
            try
            {
            // A key whose newest share state is unshared has never left this device, so it is only
            // removed through the parent. In any other share state it is first blocked on the
            // appliance.
            if (ShareState.Equals(Strings.KeysharestateUnshared))
            {
                await DoRemoveThisKeyAsync().ConfigureAwait(false);
            }
            else
            {
                await DoBlockAsync(cancellationToken).ConfigureAwait(false);
            }
            }
            finally
            {
                _messageBus.Publish<DeviceInteractionMessage>(new DeviceInteractionMessage(this, false));
            }
        }

        private async Task DoBlockAsync(CancellationToken cancellationToken)
        {
            // Checked again here because the command can be executed regardless of CanBlockKey. A
            // disallowed block reports an error instead of calling the device.
            if (!CanBlockKey)
            {
                _errorOccurredInteraction.Raise(
                    new ErrorMessage(
                        Strings.KeyActionBlock,
                        Strings.KeyActionBlockErrorCantblock
                    )
                );
                return;
            }

            Busy = true;
            try
            {
                // Cancellation is honoured only before the device call. The token is not passed
                // into BlockKeyAsync.
                cancellationToken.ThrowIfCancellationRequested();
                await _keyChainService.BlockKeyAsync(_appliance, _key).ConfigureAwait(false);
                // Runs only if BlockKeyAsync returned without throwing, so a failed block leaves
                // the key in the list.
                RemoveThisKeyCommand.Dispatch();
            }
            catch (InvalidDeviceConnectionException)
            {
                // A connection failure to the appliance is reported to the user as the device
                // being out of range.
                _errorOccurredInteraction.Raise(
                    new ErrorMessage(
                        Strings.KeyActionBlock,
                        Strings.KeyActionBlockErrorNotinrange
                    )
                );
            }
            catch (KeyChainErrorException ex)
            {
                // Key-chain errors carry their own message, which is shown as it is under the
                // block title.
                _errorOccurredInteraction.Raise(new ErrorMessage(Strings.KeyActionBlock, ex.Message));
            }
            finally
            {
                // Cleared in finally, so the item becomes usable again even when an exception type
                // that is not caught here propagates.
                Busy = false;
            }
        }

        private async Task DoShareKeyAsync(ShareDialogPositionOptions shareOptions, CancellationToken cancellationToken)
        {
            if (shareOptions == null)
            {
                // Missing options are replaced with defaults, so the later share always receives
                // an options object.
                _shareDialogPositionOptions = new ShareDialogPositionOptions();
            }
            else
            {
                _shareDialogPositionOptions = shareOptions;
            }

            // CanShareKey may have been switched off by ResolveShareState after the key was shared
            // or activated.
            if (!CanShareKey)
            {
                _errorOccurredInteraction.Raise(
                    new ErrorMessage(
                        Strings.KeyShareFailedTitle,
                        Strings.KeyShareFailedNotShareable
                    )
                );
                return;
            }

            // With no contingent left to share this key, a confirm dialog is shown and the share
            // is not attempted. The OK button is labelled with the contingent title and navigates
            // to the contingent page. The cancel button is labelled with the default OK text.
            if (!await _keyContingentService.IsContingentAvailableToShareKeyAsync(_key).ConfigureAwait(false))
            {
                var config = new ConfirmConfig()
                    .SetMessage(Strings.KeycontingentInsufficient)
                    .SetOkText(Strings.KeycontingentTitle)
                    .SetCancelText(ConfirmConfig.DefaultOkText)
                    .SetAction(shouldNavigate =>
                    {
                        if (shouldNavigate)
                        {
                            _navigationService.Navigate<KeyContingentViewModel>();
                        }
                    });

                _userDialogs.Confirm(config);
                return;
            }

            KeyShareResult result = null;
            // With two-factor authentication enabled in the build configuration, the share page is
            // opened and the share runs when its result event fires. Otherwise the handler is
            // called at once with two-factor off and no configuration.
            if (BuildConfigurations.ConfigEnable2FA)
            {
                _keyShareResultParameter = new KeyShareResultParameter();
                _keyShareResultParameter.ViewModelResultEvent += KeyShareResult_ViewModelResultEvent; ;
                await _navigationService.Navigate<KeyShareViewModel, KeyShareResultParameter>(_keyShareResultParameter).ConfigureAwait(false);

            }
            else
            {
                result = new KeyShareResult(false, null);
                KeyShareResult_ViewModelResultEvent(this, result);
            }
        }

        /// <summary>
        /// Performs the actual share. A child container registers the key, its current name and the
        /// appliance as singletons, so the share command's constructor can receive them.
        /// </summary>
        private async void KeyShareResult_ViewModelResultEvent(object sender, KeyShareResult result)
        {
            if (result == null)
            {
                // Returns before the try block, so Busy stays unchanged and the result parameter
                // stays subscribed.
                return;
            }

            Busy = true;

            try
            {
                var childContainer = _iocProvider.CreateChildContainer();
                childContainer.RegisterSingleton(_key);
                // The name is registered by its runtime type, string, so the command receives the
                // name as it is at share time.
                childContainer.RegisterSingleton(Name);
                childContainer.RegisterSingleton(_appliance);

                ShareKeyAsyncCommand cmd = childContainer.IoCConstruct<ShareKeyAsyncCommand>();
                if (result.TwoFactorAuthenticationEnabled)
                {
                    // The two-factor configuration from the share page is applied only when the
                    // result reports the feature as on.
                    cmd.SetTwoFactorAuthentication(result.Configuration);
                }

                // Waits half a second before the share command starts.
                await Task.Delay(500);

                await cmd
                 .ExecuteAsync(
                         _shareDialogPositionOptions)
                 .ConfigureAwait(false);

                // The parent is notified only after the share command completed without throwing.
                _parent.SharedKey(this);
            }
            finally
            {
                // Detaching here stops the handled page parameter from keeping a reference to this
                // item. The next share then subscribes a fresh parameter.
                if (_keyShareResultParameter != null)
                {
                    _keyShareResultParameter.ViewModelResultEvent -= KeyShareResult_ViewModelResultEvent;
                    _keyShareResultParameter = null;
                }

                // Busy is reset in finally, so the item unlocks even if the share command throws.
                Busy = false;
            }
        }


        private async Task DoRemoveThisKeyAsync()
        {
            // Removal itself is done by the parent, which receives the raw key rather than this
            // view model.
            await _parent.RemoveKeyCommand.ExecuteAsync(_key).ConfigureAwait(false);
        }

        private void TriggerRenameKey()
        {
            // The prompt is prefilled with the current name and can be cancelled. Its result
            // arrives in OnRenameKeySubmitted.
            _userDialogs.Prompt(new PromptConfig
            {
                Title = Strings.KeyEditnameTitle,
                Message = Strings.KeyEditnameDescription,
                Text = Name,
                InputType = InputType.Name,
                IsCancellable = true,
                OnAction = OnRenameKeySubmitted
            });
        }

        private void OnRenameKeySubmitted(PromptResult result)
        {

            // A cancelled prompt leaves the name untouched and does not contact storage.
            if (!result.Ok)
            {
                return;
            }

            // The prompt callback is synchronous, so the rename task is started here without being
            // awaited.
            DoSetKeyNameAsync(result.Text).InterceptFailures();
        }

        private async Task DoSetKeyNameAsync(string newName)
        {
            Guard.NotNull(newName, nameof(newName));

            try
            {
                // The displayed name and the parent are updated only after storage accepted the
                // new name. On any failure the old name remains.
                await _keyStorageService.RenameKeyAsync(_appliance, _key, newName).ConfigureAwait(false);
                Name = newName;
                _parent.UpdateKey(this);
            }
            catch (InvalidKeyNameException ex)
            {
                // An invalid name shows the exception message followed by its validity-rules hint,
                // separated by a space.
                _errorOccurredInteraction.Raise(
                    new ErrorMessage(
                        Strings.KeyNameChangeErrorTitle,
                        $"{ex.Message} {ex.ValidityRulesHint}"
                    )
                );
            }
            catch
            {
                // Any other exception is swallowed and shown as a generic rename error.
                _errorOccurredInteraction.Raise(
                    new ErrorMessage(
                        Strings.KeyNameChangeErrorTitle,
                        Strings.KeyNameChangeErrorGeneric
                    )
                );
            }
        }

        private string ResolveLastShareString(IEnumerable<SharedKeyInformation> sharedKeyInformation)
        {
            Guard.NotNull(sharedKeyInformation, nameof(sharedKeyInformation));

            // The newest entry by creation time supplies the timestamp shown.
            SharedKeyInformation lastInformation = sharedKeyInformation.OrderByDescending(info => info.CreatedAt).FirstOrDefault();
            if (lastInformation == null)
            {
                // With no entries for this key, the text is empty and the key counts as not yet
                // shared.
                KeyIsAlreadeyShared = false;
                return string.Empty;
            }
            // More than one entry selects the "last share time" text, while exactly one selects
            // the plain "share time" text. With three entries, for example, the newest entry's
            // date goes into the last-share text.
            if (sharedKeyInformation.Count() > 1)
            {
                KeyIsAlreadeyShared = true;
                // Date and time are formatted separately with the culture's short patterns and
                // joined by a single space before being inserted into the localized text.
                return _languageBinder.GetText("keyvalidity_last_share_time", (DateFormat(lastInformation.CreatedAt.DateTime, Format.ShortDatePattern) + " " + DateFormat(lastInformation.CreatedAt.DateTime, Format.ShortTimePattern)));
            }

            KeyIsAlreadeyShared = true;

            return _languageBinder.GetText("keyvalidity_share_time", (DateFormat(lastInformation.CreatedAt.DateTime, Format.ShortDatePattern) + " " + DateFormat(lastInformation.CreatedAt.DateTime, Format.ShortTimePattern)));

        }
        private string DateFormat(DateTime value, string format)
        {
            // Formats with the current UI culture, so day and month order follows the user's
            // locale.
            return value.ToString(format, Culture);
        }

        private string ShortDateTimePattern(DateTime value)
        {
            return DateFormat(value, Format.ShortDatePattern) + " " +
                DateFormat(value, Format.ShortTimePattern);
        }

        private string ResolveShareState(IEnumerable<SharedKeyInformation> sharedKeyInformation)
        {
            Guard.NotNull(sharedKeyInformation, nameof(sharedKeyInformation));

            // Only the newest entry decides the state, so older entries in other states are
            // ignored.
            SharedKeyInformation lastInformation = sharedKeyInformation.OrderByDescending(info => info.CreatedAt).FirstOrDefault();
            // No entry, or a newest entry invalidated by an action, means unshared. In that case
            // CanShareKey keeps whatever value it already had.
            if (lastInformation == null || lastInformation.State == SharingState.InvalidatedByAction)
            {
                return Strings.KeysharestateUnshared;
            }

            switch (lastInformation.State)
            {
                case SharingState.Shared:
                    // A share that has not yet been activated blocks another share of the same
                    // key.
                    CanShareKey = false;
                    return Strings.KeysharestateShared;
                case SharingState.RetrievalTimeout:
                    // After an activation timeout, sharing is allowed again unless the key is a
                    // root or root-access key, and only with a valid root key. Root-access keys can
                    // therefore be shared at first but not after a timeout.
                    CanShareKey = this._key.Type != KeyType.ROOT_KEY && this._key.Type != KeyType.ROOT_ACCESS_KEY && this._hasValidRootKey;
                    return Strings.KeysharestateActivationtimeout;
                // Retrieved, Confirmed and every other state not listed all show as activated and
                // forbid further sharing.
                case SharingState.Retrieved: // activated
                case SharingState.Confirmed:
                default:
                    CanShareKey = false;
                    return Strings.KeysharestateActivated;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from a pending share page result, so a result arriving after disposal does
            // not start a share for this item. The parent reference is released after base
            // disposal.
            if (_keyShareResultParameter != null)
            {
                _keyShareResultParameter.ViewModelResultEvent -= KeyShareResult_ViewModelResultEvent;
                _keyShareResultParameter = null;
            }

            base.Dispose(disposing);

            _parent = null;
        }
    }
}
