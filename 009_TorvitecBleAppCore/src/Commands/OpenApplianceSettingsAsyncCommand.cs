/*
 * Opens an appliance's settings page: it picks a settings view model type from the appliance's
 * device kind and navigates to it with an ApplianceParameter.
 */
using System;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Commands
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class OpenApplianceSettingsAsyncCommand : AsyncCommand<IAppliance>
    {
        private readonly IMvxExtendedNavigationService _navigationService;

        public OpenApplianceSettingsAsyncCommand(IMvxExtendedNavigationService navigationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            _navigationService = navigationService;
        }

        /// <summary>
        /// This method is not async, so an exception from the type lookup is thrown by the call
        /// itself rather than carried in a returned task.
        /// </summary>
        protected override Task ExecuteAsyncCore(IAppliance parameter)
        {
            var viewModelParameter = new ApplianceParameter(parameter);
            var settingsViewModelType = SettingsViewModelTypeForAppliance(parameter);
            return _navigationService.Navigate<ApplianceParameter>(settingsViewModelType, viewModelParameter);
        }

        /// <summary>
        /// SupraMatic4 and RollMatic2 share the residential construction settings view model. Any
        /// other unlisted kind throws ArgumentException naming that kind.
        /// </summary>
        public static Type SettingsViewModelTypeForAppliance(IAppliance appliance)
        {
            return appliance.GetKind() switch
            {
                DeviceKind.HETSBT => typeof(ApplianceSettingsHetsbtViewModel),
                DeviceKind.SupraMatic4 => typeof(ApplianceSettingsResidentialConstructionViewModel),
                DeviceKind.RollMatic2 => typeof(ApplianceSettingsResidentialConstructionViewModel),
                DeviceKind.SilentDrive2 => typeof(ApplianceSettingsSilentDrive2ViewModel),
                _ => throw new ArgumentException($"Unable to find a settings view model for appliance kind {appliance.GetKind()}", nameof(appliance)),
            };
        }
    }
}
