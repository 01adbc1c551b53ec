/*
 * Implements a command that reads the device's DoP number and opens the DoP page for it. While the
 * number is fetched, a loading indicator is shown. An ErrorException is logged and shown as an
 * alert, and other exceptions pass through once the indicator is closed. A number that has a value
 * but is not valid produces a warning alert and stops the command. Otherwise the command navigates
 * on the main thread.
 */
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Acr.UserDialogs;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ShowDOPNumberAsyncCommand : AsyncCommand
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IConnectionAwareContext _context;
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxLog _logger;

        public ShowDOPNumberAsyncCommand(IUserDialogs userDialogs, IConnectionAwareContext context,
            IMvxMainThreadAsyncDispatcher mainThreadDispatcher, IMvxNavigationService navigationService,
            IMvxLogProvider logProvider)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(logProvider, nameof(logProvider));

            _userDialogs = userDialogs;
            _context = context;
            _mainThreadDispatcher = mainThreadDispatcher;
            _navigationService = navigationService;
            _logger = logProvider.GetLogFor(this);
        }

        /// <summary>
        /// The command can always run. It does not depend on the parameter or on connection state.
        /// </summary>
        protected override bool CanExecuteImpl(object parameter)
        {
            return true;
        }

        protected override async Task ExecuteAsyncImpl(object parameter)
        {
            // Starts as DopNumber.Empty and stays that way if the fetch fails with an
            // ErrorException. Whether navigation follows then depends on how Empty answers IsValid
            // and HasValue.
            var dopNumber = DopNumber.Empty;

            // The using block closes the loading indicator before the validation and navigation
            // below, including when an exception escapes.
            using (_userDialogs.Loading(Strings.ServiceAndMaintenanceOverviewDopNumberFetching))
            {
                try
                {
                    var value = await _context.Device.GetDOPNumberAsync()
                        .ConfigureAwait(continueOnCapturedContext: false);

                    dopNumber = (DopNumber)value;
                }
                catch (ErrorException exception)
                {
                    _logger.Error("Failed Loading DoP-number", exception);
                    
                    await _userDialogs.AlertAsync(Strings.ServiceAndMaintenanceOverviewDopNumberError)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }
            }

            // Only a number that has a value and fails validation stops here. Every other number,
            // valid or without a value, goes on to navigation.
            if (!dopNumber.IsValid && dopNumber.HasValue)
            {
                _logger.Warn($"Invalid DoP-number encountered: {dopNumber}");

                await _userDialogs.AlertAsync(
                    Strings.ServiceAndMaintenanceOverviewDopNumberInvalid,
                    Strings.InvalidFormat).ConfigureAwait(continueOnCapturedContext: false);

                return;
            }

            // Navigation is dispatched to the main thread, because the fetch continuation may run
            // on another thread.
            await _mainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    await _navigationService.Navigate<DopViewModel, DopViewModel.Request>(
                            new DopViewModel.Request(_context.Device, dopNumber))
                        .ConfigureAwait(continueOnCapturedContext: false);
                })
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
