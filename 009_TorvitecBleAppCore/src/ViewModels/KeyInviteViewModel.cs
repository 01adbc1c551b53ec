/*
 * Finishes a shared-key import. Prepare fills both name entries from the fetch result. Initialize
 * starts a device scan when the key needs its device connected. ImportAsync runs the import
 * command once both names are valid and the device is there. Connection changes only re-raise
 * NeedsToScanForDevice and CanImport, which are computed on each read. Cancelling before a
 * successful import deletes the fetched key from the key chain, and Dispose ends the scan and the
 * subscription.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Names a fetched key and its appliance and imports it. A root access key can only be
    /// imported while its device is connected, so until then the screen waits for it.
    /// </summary>
    public class KeyInviteViewModel : PageViewModel<KeyImportParameter>, IDisposable, IHasCancelCommand
    {
        private readonly IDeviceScannerService _deviceScannerService;
        private readonly IKeyChainService _keyChainService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly ILogger _logger;
        /// <summary>
        /// Passed to the import command; cancelled by CancelAsync and never reset.
        /// </summary>
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        private KeyImportParameter _parameter;
        private bool _busy;
        private string _failureMessage;
        private IDisposable _scanListener;
        /// <summary>
        /// Set only after the import command succeeds and before closing, so CancelAsync knows not
        /// to delete an imported key.
        /// </summary>
        private bool _imported;

        private IMvxAsyncCommand _importCommand;
        private IMvxAsyncCommand _cancelCommand;

        public KeyInviteViewModel(IDeviceScannerService deviceScannerService, IKeyChainService keyChainService,
            IMvxExtendedNavigationService navigationService, ILogger logger)
        {
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(logger, nameof(logger));

            _deviceScannerService = deviceScannerService;
            _keyChainService = keyChainService;
            _navigationService = navigationService;
            _logger = logger;

            Title = Strings.KeyimportTitle;
        }

        /// <summary>
        /// Placeholder entries until Prepare replaces them with ones holding the fetched names.
        /// </summary>
        public NameEntryViewModel<KeyName> KeyNameEntry { get; private set; } = new NameEntryViewModel<KeyName>();

        public NameEntryViewModel<ApplianceName> ApplianceNameEntry { get; private set; } = new NameEntryViewModel<ApplianceName>();

        public bool Busy
        {
            get => _busy;
            private set
            {
                if (SetProperty(ref _busy, value))
                {
                    // CanImport reads Busy, so its bindings are refreshed too.
                    RaisePropertyChanged(() => CanImport);
                }
            }
        }

        public string FailureMessage
        {
            get => _failureMessage;
            private set
            {
                if (SetProperty(ref _failureMessage, value))
                {
                    RaisePropertyChanged(() => IsFailure);
                }
            }
        }

        public bool IsFailure => !string.IsNullOrEmpty(FailureMessage);

        /// <summary>
        /// A root access key is taught to its device on import, which needs the device connected.
        /// </summary>
        public bool NeedsToScanForDevice =>
            _parameter != null && _parameter.ImportedKey.IsRootAccessKey &&
            _deviceScannerService.ConnectedDeviceById(_parameter.ImportedKey.Appliance.DeviceId) == null;

        /// <summary>
        /// Asks the scanner on every read. Example: a root key whose device is not connected gives
        /// false until OnConnectedDevicesChanged raises this again after the device connects.
        /// </summary>
        public bool CanImport => !Busy && !NeedsToScanForDevice;

        public IMvxAsyncCommand ImportCommand => _importCommand ??= new MvxAsyncCommand(ImportAsync);

        public IMvxAsyncCommand CancelCommand => _cancelCommand ??= new MvxAsyncCommand(CancelAsync);

        ICommand IHasCancelCommand.CancelCommand => CancelCommand;

        public override void Prepare(KeyImportParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            base.Prepare(parameter);

            _parameter = parameter;
            KeyNameEntry = new NameEntryViewModel<KeyName>(parameter.KeyName ?? string.Empty);
            ApplianceNameEntry = new NameEntryViewModel<ApplianceName>(parameter.ApplianceName ?? string.Empty);
        }

        public override async Task Initialize()
        {
            await base.Initialize().ConfigureAwait(false);

            // Non-root keys, and root keys whose device is already connected, skip the scan; the
            // handler is attached before the scan starts.
            if (NeedsToScanForDevice)
            {
                _deviceScannerService.ConnectedDevices.CollectionChanged += OnConnectedDevicesChanged;
                _scanListener = _deviceScannerService.ScanForDevices();
            }
        }

        /// <summary>
        /// Any change to the connected list, disconnects included, makes bindings re-read both
        /// computed properties.
        /// </summary>
        private void OnConnectedDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => NeedsToScanForDevice);
            RaisePropertyChanged(() => CanImport);
        }

        private async Task ImportAsync()
        {
            // Both entries are validated, so each shows its own error.
            if (!(KeyNameEntry.IsValid() & ApplianceNameEntry.IsValid()) || !CanImport)
            {
                return;
            }

            // Busy also turns CanImport false, so a second tap returns early until this run ends.
            Busy = true;
            FailureMessage = null;
            try
            {
                // The entries' results become the key and appliance names, and the share token
                // goes along with the key.
                var request = new ImportFetchedKeyAsyncCommand.Request(_parameter.ImportedKey, _parameter.Token,
                    KeyNameEntry.GetResult(), ApplianceNameEntry.GetResult(), _cancellation.Token);
                await CommandFactory.Default.Create<ImportFetchedKeyAsyncCommand>().ExecuteAsync(request).ConfigureAwait(false);

                _imported = true;
                await _navigationService.Close(this).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogWarning($"Failed to import a fetched key: {ex}");
                // A lost device connection gets its own message; any other error appends its
                // user-facing detail to the generic fetch failure text.
                FailureMessage = ex is InvalidDeviceConnectionException
                    ? Strings.KeyimportFailedDeviceNotFound
                    : UserfacingExceptions.AppendMessage(Strings.KeyimportFailedFetch, ex);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// A key that was fetched but not imported is removed from the key chain again.
        /// </summary>
        private Task CancelAsync()
        {
            // Cancelled first, so an import still running sees the cancellation.
            _cancellation.Cancel();

            // Example: if the import threw, _imported is still false and the key is deleted; after
            // a successful import it stays.
            if (!_imported && _parameter != null)
            {
                _keyChainService.DeleteKey(_parameter.ImportedKey.Appliance, _parameter.ImportedKey.Key);
            }

            return _navigationService.Close(this);
        }

        /// <summary>
        /// Removing the handler also works when Initialize never attached it; nulling the scan
        /// handle makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            _deviceScannerService.ConnectedDevices.CollectionChanged -= OnConnectedDevicesChanged;
            _scanListener?.Dispose();
            _scanListener = null;
        }
    }
}
