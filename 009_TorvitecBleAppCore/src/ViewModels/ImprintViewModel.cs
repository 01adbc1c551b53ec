/*
 * Supplies the imprint page with the app version and build strings from the device info service, a
 * short label for the API endpoint the build is configured for, and the localized imprint text.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels
{
    using Torvitec.App.Core.Navigation;
    using Torvitec.App.Core.Models.ViewModelParameters;
    using Torvitec.App.Core.Services;
    using Torvitec.BleApp.Core.Configurations;
    using Torvitec.Core;
    using Microsoft.Extensions.Logging;
    using Strings = Torvitec.BleApp.Core.Strings;

    public class ImprintViewModel : PageViewModel
    {
        private readonly IEssentialsDeviceInfoService _deviceInfoService;

        public ImprintViewModel(
            IEssentialsDeviceInfoService deviceInfoService)
        {
            // The service is required because Version and BuildVersion read from it on every
            // access.
            Guard.NotNull(deviceInfoService, nameof(deviceInfoService));
            _deviceInfoService = deviceInfoService;

            Title = Strings.ViewImprint;
        }

        public string Version => _deviceInfoService.AppVersionString;

        public string BuildVersion => _deviceInfoService.AppBuildString;

        /// <summary>
        /// Reads the build configuration flag and shows "live" when it is true, otherwise "dev".
        /// </summary>
        public string ApiEndpointText => BuildConfigurations.ConfigLiveApi ? "live" : "dev";

        public string ImprintText => Strings.ViewImprintText;
    }
}
