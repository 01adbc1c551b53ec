/*
 * Given a device connection and the menu concept the base class loaded for it, opens the screen
 * for choosing the kind of commissioning. Both values are passed in one navigation parameter.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Commissioning.Navigation;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Commissioning
{
    public class NavigateToSelectKindOfCommissioningCommand : BaseLoadMenuConceptForDeviceCommand
    {
        private readonly IMvxNavigationService _navigationService;

        public NavigateToSelectKindOfCommissioningCommand(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            IMenuConceptProviderService menuConceptProvider,
            IMvxLogProvider logProvider)
            : base(menuConceptProvider, userDialogs, logProvider)
        {
            // Fails at construction rather than on first navigation when no navigation service is
            // given.
            Guard.NotNull(navigationService, nameof(navigationService));

            _navigationService = navigationService;
        }

        protected override Task Navigate(IDeviceConnection connection, MenuConcept menuConcept)
        {
            // Bundles the connection and the menu concept because the navigation call takes a
            // single typed parameter.
            var parameter = new SelectKindOfCommissioningNavigationParameter(connection, menuConcept);

            return _navigationService.Navigate<SelectKindOfCommissioningViewModel, SelectKindOfCommissioningNavigationParameter>(parameter);
        }
    }
}
