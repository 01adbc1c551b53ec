/*
 * Drives the dialog for viewing and entering a device's DoP number. Prepare receives the device
 * and any stored number, and picks the dialog texts by whether a number was present. It feeds the
 * number through the DopNumber setter, which validates it and refreshes the dependent bindings.
 * Saving first offers to normalize a number whose length is not 19, then writes it to the device
 * under a loading indicator. The outcome is reported on the main thread, closing the dialog on
 * success. Copying places the number on the clipboard and shows a toast.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Extensions;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.ViewModels;
using JetBrains.Annotations;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.BlueControl.Core.Localization;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Xamarin.Essentials.Interfaces;
using static Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.DoP
{
    public class DopViewModel: PageViewModel<DopViewModel.Request>, IHasCancelCommand
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IClipboard _clipboard;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
        private readonly IMvxLog _logger;

        /// <summary>
        /// Navigation parameter: the device to write to and the number currently stored on it,
        /// which may be null or empty when none is set.
        /// </summary>
        public class Request
        {
            public IAsyncDevice AsyncDevice { get; }

            [NotNull]
            public DopNumber DopNumber { get; }

            public Request([NotNull] IAsyncDevice device, DopNumber dopNumber)
            {
                Guard.NotNull(device, nameof(device));

                AsyncDevice = device;
                DopNumber = dopNumber;
            }
        }

        private ICommand _cancelCommand;
        private IMvxAsyncCommand _saveCommand;
        private IMvxAsyncCommand _copyDopNumberCommand;
        private IAsyncDevice _asyncDevice;
        private DopNumber _dopNumber;
        private string _errorMessage;
        /// <summary>
        /// Records whether Prepare received a non-empty number; copying is offered only then, even
        /// if the user types one later.
        /// </summary>
        private bool _dopNumberWasAvailable;

        public DopViewModel(
            IMvxNavigationService navigationService,
            IClipboard clipboard,
            IUserDialogs userDialogs,
            IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
            IMvxLogProvider logProvider)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(clipboard, nameof(clipboard));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(logProvider, nameof(logProvider));

            _navigationService = navigationService;
            _clipboard = clipboard;
            _userDialogs = userDialogs;
            _mainThreadDispatcher = mainThreadDispatcher;
            _logger = logProvider.GetLogFor(this);
        }

        public override void Prepare(Request parameter)
        {
            base.Prepare(parameter);

            // Goes through the property setter so the initial number is validated and its bindings
            // are raised.
            DopNumber = (string) parameter.DopNumber;
            _asyncDevice = parameter.AsyncDevice;

            _dopNumberWasAvailable = !string.IsNullOrEmpty(parameter.DopNumber);
            // Raised again because the setter above ran before this flag was assigned, so its
            // CanCopy notification saw the old value.
            RaisePropertyChanged(() => CanCopy);

            if (_dopNumberWasAvailable)
            {
                Title = ServiceAndMaintenanceOverviewDopNumberDialogTitle;
                DetailText = ServiceAndMaintenanceOverviewDopNumberDialogDetailText;
            }
            else
            {
                Title = ServiceAndMaintenanceOverviewDopNumberDialogTitleNotSet;
                DetailText = ServiceAndMaintenanceOverviewDopNumberDialogDetailTextNotSet;
            }
        }

        public string DetailText { get; private set; }

        public string DopNumber
        {
            get => _dopNumber;
            set
            {
                // The string is wrapped in a new DopNumber; when the text is unchanged,
                // SetProperty returns false and validation and notifications are skipped.
                if (!SetProperty(ref _dopNumber, (DopNumber) value))
                {
                    return;
                }

                ValidateDopNumber();

                RaisePropertyChanged(() => RemainingCharacterCountText);
                RaisePropertyChanged(() => CanSave);
                RaisePropertyChanged(() => CanCopy);
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            // HasError depends on ErrorMessage, so it is raised whenever the message changes.
            private set => SetProperty(ref _errorMessage, value,
                () => RaisePropertyChanged(() => HasError));
        }

        public int DopNumberMaxLength => DopNumberFormat.MaxDopLength;

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Saving is blocked only by a validation error; a length other than 19 is handled later by
        /// EnsureCorrectLengthAsync.
        /// </summary>
        public bool CanSave => HasError == false;

        public bool CanCopy => !string.IsNullOrEmpty(DopNumber) && _dopNumberWasAvailable;

        /// <summary>
        /// Example: "ABCD-12345T001" shows "14/19".
        /// </summary>
        public string RemainingCharacterCountText => $"{DopNumber.Length}/{DopNumberFormat.MaxDopLength}";

        public ICommand CancelCommand => _cancelCommand ??= new MvxCommand(CloseView);

        public IMvxAsyncCommand SaveCommand => _saveCommand ??= new MvxAsyncCommand(SaveDopNumberAsync);

        public IMvxAsyncCommand CopyDopNumberCommand => _copyDopNumberCommand ??= new MvxAsyncCommand(CopyDopNumberToClipboard);

        #region Private

        private void ValidateDopNumber()
        {
            // Accepts any text that normalizes to a valid number, so the short order number in
            // "ABCD-12345T001" passes here and is padded at save time.
            if (!DopNumberFormat.ValidIfNormalized(DopNumber))
            {
                ErrorMessage = ServiceAndMaintenanceOverviewDopNumberDialogErrorInvalidDop;
                return;
            }

            ErrorMessage = null;
        }

        private async System.Threading.Tasks.Task CopyDopNumberToClipboard()
        {
            // Nothing is copied or toasted when the field is empty.
            if (string.IsNullOrEmpty(DopNumber))
            {
                return;
            }

            await _clipboard.SetTextAsync(DopNumber).ConfigureAwait(false);
            _userDialogs.Toast(ServiceAndMaintenanceOverviewDopNumberSuccess);
        }

        private void CloseView()
        {
            _navigationService.Close(this).ConfigureAwait(false);
        }

        /// <summary>
        /// Aborts when the user declines normalization. Only ErrorException from the device write
        /// becomes a failure toast; other exceptions propagate.
        /// </summary>
        private async System.Threading.Tasks.Task SaveDopNumberAsync()
        {
            if (!await EnsureCorrectLengthAsync().ConfigureAwait(false))
            {
                return;
            }

            var success = true;
            // The loading indicator is disposed before the result toast is shown.
            using (_userDialogs.Loading(ServiceAndMaintenanceOverviewDopNumberDialogSavingDopTitle))
            {
                try
                {
                    await _asyncDevice.SetDOPNumberAsync(DopNumber)
                        .ConfigureAwait(false);
                }
                catch (ErrorException ex)
                {
                    _logger.Error("Failed saving DoP-number with error", ex);
                    success = false;
                }
            }

            // ConfigureAwait(false) may leave this method off the main thread, so the toast and
            // navigation are dispatched back to it.
            await _mainThreadDispatcher.ExecuteOnMainThreadAsync(async delegate
            {
                if (success)
                {
                    _userDialogs.Toast(ServiceAndMaintenanceOverviewDopNumberDialogSavingDopSuccess);
                    await _navigationService.Close(this).ConfigureAwait(false);
                }
                else
                {
                    _userDialogs.Toast(ServiceAndMaintenanceOverviewDopNumberDialogSavingDopFailure);
                }
            }).ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task<bool> EnsureCorrectLengthAsync()
        {
            const int normalizedLength = DopNumberFormat.MaxDopLength;
            // A 19-character number is treated as already normalized and is saved as entered,
            // without asking.
            if (DopNumber.Length == normalizedLength)
            {
                return true;
            }

            // The confirmation runs on the main thread and shows the normalized form in its
            // message; choosing Yes returns true.
            var normalize = await MvxMainThreadDispatcherExtensions.ExecuteOnMainThreadAsync<bool>(_mainThreadDispatcher, () =>
                _userDialogs.ConfirmAsync(Localization.Strings.LanguageBinder.GetText(
                        "service_and_maintenance_overview_dop_number_too_short_message",
                        _dopNumber.Normalized()),
                    ServiceAndMaintenanceOverviewDopNumberTooShortTitle,
                    okText: CommonYes, cancelText: CommonCancel)).ConfigureAwait(false);

            if (normalize)
            {
                // Assigning through the setter re-validates the normalized text and updates the
                // bindings before the caller saves it.
                DopNumber = _dopNumber.Normalized();
            }

            // Returns the user's answer; false stops SaveDopNumberAsync.
            return normalize;
        }

        #endregion
    }
}
