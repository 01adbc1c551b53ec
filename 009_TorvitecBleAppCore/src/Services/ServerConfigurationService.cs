/*
 * Builds server configurations for GET and POST calls by appending "/get" or "/post" to the
 * absolute URI of the configured backend base URL. Each property read creates a new ServerConfig
 * from the current configuration, so a changed base URL applies from the next access on.
 */
using Torvitec.BleApp.Core.Configurations;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Config;
using System;

namespace Torvitec.BleApp.Core.Services
{
    public class ServerConfigurationService : IServerConfigurationService
    {
        private readonly IApplicationConfiguration _applicationConfiguration;


        public IConfig ConfigurationForGet => new ServerConfig(new Uri($"{_applicationConfiguration.BackendApiBaseUrl.AbsoluteUri}/get"));

        public IConfig ConfigurationForPost => new ServerConfig(new Uri($"{_applicationConfiguration.BackendApiBaseUrl.AbsoluteUri}/post"));


        public ServerConfigurationService(IApplicationConfiguration applicationConfiguration)
        {
            Guard.NotNull(applicationConfiguration, "applicationConfiguration");
            _applicationConfiguration = applicationConfiguration;
        }
    }
}
