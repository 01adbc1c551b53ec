/*
 * Runs one channel action on a Bluetooth device for an appliance, then starts follow-up work once
 * the action succeeds. ExecuteAsyncCore looks up the connected device and the most permitted keys.
 * Each lookup tries the request's DeviceId first and then its optional InternalId, and throws
 * ExecuteChannelFailedException with a localized message if nothing is found. The action runs
 * while the scanner's command lock is held. An ErrorException raised there becomes an
 * ExecuteChannelFailedException with a title. After a successful run, rating counters, analytics
 * and a possible privacy policy prompt are started without being awaited.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Localization;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Commands
{
    /// <summary>
    /// CanExecuteCore accepts any non-null Request, so a missing device or key only shows up when
    /// the command runs.
    /// </summary>
    public class ExecuteChannelAsyncCommand : AsyncCommand<ExecuteChannelAsyncCommand.Request>
    {
        #region Members

        private readonly IDeviceExplorerProvider _deviceExplorerProvider;
        private readonly IDeviceScannerService _deviceScanner;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IRatingService _ratingService;
        private readonly IPrivacyPolicyApprovalService _privacyPolicyApprovalService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IDataAnalysisService _dataAnalysisService;

        #endregion

        public ExecuteChannelAsyncCommand(IDeviceExplorerProvider deviceExplorerProvider,
            IDeviceScannerService deviceScanner,
            IMvxLanguageBinder languageBinder,
            IRatingService ratingService,
            IDataAnalysisService dataAnalysisService,
            IMvxExtendedNavigationService mvxNavigationService,
            IPrivacyPolicyApprovalService privacyPolicyApprovalService)
        {
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(deviceScanner, nameof(deviceScanner));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(ratingService, nameof(ratingService));
            Guard.NotNull(dataAnalysisService, nameof(dataAnalysisService));
            Guard.NotNull(mvxNavigationService, nameof(mvxNavigationService));
            Guard.NotNull(privacyPolicyApprovalService, nameof(privacyPolicyApprovalService));

            _deviceExplorerProvider = deviceExplorerProvider;
            _deviceScanner = deviceScanner;
            _languageBinder = languageBinder;
            _ratingService = ratingService;
            _dataAnalysisService = dataAnalysisService;
            _navigationService = mvxNavigationService;
            _privacyPolicyApprovalService = privacyPolicyApprovalService;
        }

        protected override bool CanExecuteCore(Request parameter)
        {
            return parameter != null;
        }

        protected override async Task ExecuteAsyncCore(Request parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            DeviceAction action = parameter.DeviceAction;

            // Both lookups run before the scanner lock is taken, so a missing device or key fails
            // at once without waiting for the lock. The out id is discarded.
            var device = TryFindDevice(parameter.DeviceId, parameter.InternalId, out Guid _);
            var keys = TryFindKeys(parameter.DeviceId, parameter.InternalId);

            // The lock covers the channel run and the follow-up calls. The using block releases it
            // even when the channel fails or an exception is translated below.
            using (await _deviceScanner.LockForCommand().ConfigureAwait(false))
            {
                try
                {
                    // TryFindKeys either returns a non-empty list or throws, so key is the first
                    // of the most permitted keys and is not null here.
                    var key = keys.FirstOrDefault();
                    await device.ExecuteChannelAsync(action, key).ConfigureAwait(false);
                    // These tasks are started and not awaited. The command completes once the
                    // channel has run and does not wait for rating, analytics or the privacy
                    // prompt.
                    _ratingService.IncrementChannelExecutedCounter().InterceptFailures();
                    _ratingService.TryToSendRatingMessage().InterceptFailures();
                    // FirstOrDefault gives null when none of the appliance's channels has the
                    // requested action, and that null is passed on to the analytics call.
                    var channel = parameter.Appliance.Channels.FirstOrDefault(arg => arg.Action == parameter.DeviceAction);
                    _dataAnalysisService.CollectExecutedChannel(parameter.Appliance, channel, parameter.ChannelExecutionSource, DateTime.Now).InterceptFailures();
                    TryToShowPrivacyPolicyApproval(key).InterceptFailures();
                }
                catch (ErrorException ex)
                {
                    // Only ErrorException is translated here; the error value picks both message
                    // and title. Any other exception leaves the method unchanged.
                    var errors = new TranslatedTriggerRelayError(_languageBinder);
                    throw new ExecuteChannelFailedException(errors.MessageForError(ex.Error), errors.TitleForError(ex.Error), ex);
                }
            }
        }

        /// <summary>
        /// Navigates to the privacy policy approval page only when all three hold: the key is not a
        /// root key, the policy is not yet approved, and the service says the popup should be
        /// shown. The shown flag is saved before navigating.
        /// </summary>
        private async Task TryToShowPrivacyPolicyApproval(AuthenticationKey key)
        {
            if (key.Type != KeyType.ROOT_KEY)
            {
                var isPrivacyPolicyApproved = await _privacyPolicyApprovalService.IsPrivacyPolicyApproved().ConfigureAwait(false);
                if (isPrivacyPolicyApproved)
                {
                    return;
                }

                var shouldShowPrivacyPolicyPopup = await _privacyPolicyApprovalService.ShouldShowPrivacyPolicyPopup().ConfigureAwait(false);
                if (!isPrivacyPolicyApproved && shouldShowPrivacyPolicyPopup)
                {
                    await _privacyPolicyApprovalService.SavePrivacyPolicyHasBeenShown(true).ConfigureAwait(false);
                    await _navigationService.Navigate<PrivacyPolicyApprovalViewModel>().ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// Tries the device connected under deviceId, then under internalId. Example: deviceId not
        /// connected and internalId null gives ErrorRelayConnection; internalId set but also not
        /// connected gives DeviceNotInRange. Both use ErrorRelayConnectionTitle.
        /// </summary>
        private IDevice TryFindDevice(Guid deviceId, Guid? internalId, out Guid effectiveId)
        {
            effectiveId = new Guid();
            var device = _deviceScanner.ConnectedDeviceById(deviceId);
            if (device != null)
            {
                return device;
            }

            if (internalId == null)
            {
                throw new ExecuteChannelFailedException(Strings.ErrorRelayConnection, Strings.ErrorRelayConnectionTitle);
            }

            device = _deviceScanner.ConnectedDeviceById(internalId.Value);
            if (device != null)
            {
                return device;
            }

            throw new ExecuteChannelFailedException(Strings.DeviceNotInRange, Strings.ErrorRelayConnectionTitle);
        }

        /// <summary>
        /// Uses the same fallback order as TryFindDevice over the explorer's key chain. A null or
        /// empty result counts as no keys. Both failure paths throw ErrorRelayNovalidkey without a
        /// title.
        /// </summary>
        private System.Collections.Generic.IList<AuthenticationKey> TryFindKeys(Guid deviceId, Guid? internalId)
        {
            var keyChain = _deviceExplorerProvider.DeviceExplorer.KeyChain;
            var result = keyChain.MostPermittedKeysOfDevice(deviceId);

            if (result != null && result.Any())
            {
                return result;
            }

            if (internalId == null)
            {
                throw new ExecuteChannelFailedException(Strings.ErrorRelayNovalidkey);
            }

            result = keyChain.MostPermittedKeysOfDevice(internalId.Value);
            if (result != null && result.Any())
            {
                return result;
            }

            throw new ExecuteChannelFailedException(Strings.ErrorRelayNovalidkey);
        }

        // ReSharper disable once ClassNeverInstantiated.Global
#pragma warning disable IDE1006 // Benennungsstile
        public class Request
#pragma warning restore IDE1006 // Benennungsstile
        {
            public Guid DeviceId { get; }
            public Guid? InternalId { get; }
            /// <summary>
            /// DeviceAction chooses both the action sent to the device and, by matching a channel's
            /// Action, the channel reported to analytics.
            /// </summary>
            public DeviceAction DeviceAction { get; }
            public IAppliance Appliance { get; }
            public ChannelExecutionSource ChannelExecutionSource { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Request"/> class.
            /// </summary>
            /// <param name="appliance">The appliance that is the target of the command.</param>
            /// <param name="deviceId">The deviceId that is the target of the command.</param>
            /// <param name="internalId">The device internal Id.</param>
            /// <param name="relayIdentifier">The action that should be performed by <paramref name="deviceId"/></param>
            /// <param name="channelExecutionSource">The source of the channel execution.</param>
            public Request(IAppliance appliance, Guid deviceId, Guid? internalId, DeviceAction relayIdentifier, ChannelExecutionSource channelExecutionSource)
            {
                // Here the ids come from the caller and need not be the appliance's own. A null
                // internalId turns off the fallback lookup for both device and keys.
                Guard.NotEmpty(deviceId, nameof(deviceId));
                Guard.NotNull(appliance, nameof(appliance));

                DeviceId = deviceId;
                InternalId = internalId;
                // The relayIdentifier argument is stored as DeviceAction.
                DeviceAction = relayIdentifier;
                Appliance = appliance;
                ChannelExecutionSource = channelExecutionSource;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Request"/> class.
            /// </summary>
            /// <param name="appliance">The appliance tagged by the keys.</param>
            /// <param name="deviceAction">The channels that should be performed by <paramref name="appliance"/></param>
            /// <param name="channelExecutionSource">The source of the channel execution.</param>
            public Request(IAppliance appliance, DeviceAction deviceAction, ChannelExecutionSource channelExecutionSource)
            {
                Guard.NotNull(appliance, nameof(appliance));
                Guard.NotEmpty(appliance.DeviceId, nameof(appliance.DeviceId));

                // This overload takes both ids from the appliance, so the device and keys looked
                // up belong to that appliance.
                DeviceId = appliance.DeviceId;
                InternalId = appliance.InternalId;
                DeviceAction = deviceAction;
                Appliance = appliance;
                ChannelExecutionSource = channelExecutionSource;
            }
        }
    }
}
