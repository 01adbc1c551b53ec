/*
 * Supplies one IConfig for GET requests and another for POST requests.
 */
using SAL.BlueConnect.API.Devices.Config;


namespace Torvitec.BleApp.Core.Services
{
    public interface IServerConfigurationService
    {
        IConfig ConfigurationForGet { get; }

        IConfig ConfigurationForPost { get; }
    }
}
