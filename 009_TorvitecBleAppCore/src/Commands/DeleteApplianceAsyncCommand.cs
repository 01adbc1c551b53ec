/*
 * A command that deletes one known appliance through the appliances service and records the
 * outcome in SuccessfullyDeleted, which each run first resets to false. Any exception from the
 * delete is logged with the appliance's device id and answered with an alert instead of being
 * rethrown, so callers read the flag rather than catch.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Commands
{
    /// <summary>
    /// Deletes a known appliance with its channels and keys. A failure is shown to the user and
    /// leaves <see cref="SuccessfullyDeleted"/> false.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DeleteApplianceAsyncCommand : AsyncCommand<IAppliance>
    {
        private readonly IAppliancesService _appliancesService;
        private readonly IUserDialogs _userDialogs;
        private readonly ILogger _logger;

        public DeleteApplianceAsyncCommand(IAppliancesService appliancesService, IUserDialogs userDialogs, ILogger logger)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(logger, nameof(logger));

            _appliancesService = appliancesService;
            _userDialogs = userDialogs;
            _logger = logger;
        }

        public bool SuccessfullyDeleted { get; private set; }

        protected override async Task ExecuteAsyncCore(IAppliance parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            // Reset first, so a failed run after a successful one doesn't report success.
            SuccessfullyDeleted = false;

            try
            {
                await _appliancesService.DeleteKnownDeviceAsync(parameter).ConfigureAwait(false);
                // Reached only when the service returns normally; a throw leaves the flag false.
                SuccessfullyDeleted = true;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to delete appliance {parameter.DeviceId}: {ex}");
                // The alert is awaited, so the command finishes only once the user has dismissed
                // it.
                await _userDialogs.AlertAsync(Strings.DeviceDeleteFailed, Strings.DeviceDeleteTitle, Strings.CommonConfirm).ConfigureAwait(false);
            }
        }
    }
}
