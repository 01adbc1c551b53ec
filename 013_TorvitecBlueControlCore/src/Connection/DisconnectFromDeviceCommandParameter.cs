using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;

namespace Torvitec.BlueControl.Core.Connection
{
    /// <summary>
    /// Names the connection a <see cref="DisconnectFromDeviceAsyncCommand"/> is built for.
    /// </summary>
    public class DisconnectFromDeviceCommandParameter
    {
        public DisconnectFromDeviceCommandParameter(IDeviceConnection connection)
        {
            Connection = connection;
        }

        public IDeviceConnection Connection { get; }
    }
}
