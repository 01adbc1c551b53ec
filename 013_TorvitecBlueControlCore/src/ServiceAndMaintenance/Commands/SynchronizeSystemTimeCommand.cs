/*
 * Writes a current-timestamp value into every date/time menu of the connected device's menu
 * concept, as a command that only users holding the service role can run. Execution narrows the
 * lifecycle's menu concept with SystemDateFilter to DateTimeMenu entries. For each one it asks
 * CurrentTimestampInitializer for a value in the unit that TimeMediator assigns to that menu. All
 * values then go to the device in a single property write. Only SetPropertyFailedException is
 * turned into a toast; any other exception propagates to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices.Exceptions;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Commands;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Menus.Timing;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Commands
{
    public class SynchronizeSystemTimeCommand : AsyncCommand
    {
        private readonly IConnectionAwareContext _context;
        private readonly IUserDialogs _userDialogs;
        private readonly IAuthorizationService _authorizationService;

        public SynchronizeSystemTimeCommand(IConnectionAwareContext context, IUserDialogs userDialogs,
            IAuthorizationService authorizationService)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(authorizationService, nameof(authorizationService));

            _context = context;
            _userDialogs = userDialogs;
            _authorizationService = authorizationService;
        }
        
        /// <summary>
        /// Reads the authorization service's CurrentContext at call time rather than caching it, so
        /// the result follows whichever context is current.
        /// </summary>
        protected override bool CanExecuteImpl(object parameter)
        {
            return _authorizationService
                .CurrentContext
                .IsGranted(Role.Service);
        }

        protected override async Task ExecuteAsyncImpl(object parameter)
        {
            var concept = _context.Lifecycle.MenuConcept;
            var dateTimeMenus = new SystemDateFilter()
                .Filter(concept.Menus)
                .OfType<DateTimeMenu>();

            // Values are collected first so the device receives one batch instead of one write per
            // menu.
            var currentTimestampValues = new List<MenuValue>();
            var currentTimestampInitializer = new CurrentTimestampInitializer();

            foreach (var menu in dateTimeMenus)
            {
                var menuNumber = menu.Index;
                var unit = TimeMediator.UnitForMenu(menu);

                // The value depends on the context, the menu number and the unit chosen for that
                // menu, so menus with different units get differently scaled timestamps.
                var value = currentTimestampInitializer.DefaultFor(_context, menuNumber, unit);
                var menuValue = new MenuValue(menuNumber, value);

                currentTimestampValues.Add(menuValue);
            }

            try
            {
                // With no matching menus the list is empty and is still passed to the device.
                var timestampValues = new MenuValuesSnapshot(currentTimestampValues);
                await _context.Device
                    .SetPropertiesForDeviceAsync(timestampValues.ToDeviceProperties())
                    .ConfigureAwait(false);
            }
            catch (SetPropertyFailedException)
            {
                // A failed write ends the command normally after the toast, with no retry.
                _userDialogs.Toast(Strings.ServiceAndMaintenanceSynchronizeTimeFailed);
            }
        }
    }
}
