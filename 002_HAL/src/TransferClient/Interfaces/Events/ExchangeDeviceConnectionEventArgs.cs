/*
 * Carries the exchange device involved in a connection event, set once by the constructor; unlike
 * the other exchange event argument classes, this one does not derive from EventArgs.
 */
namespace HAL.TransferClient.Interfaces.Events
{
    public class ExchangeDeviceConnectionEventArgs
    {
        public IExchangeDevice ExchangeDevice { get; private set; }

        public ExchangeDeviceConnectionEventArgs(IExchangeDevice exchangeDevice)
        {
            ExchangeDevice = exchangeDevice;
        }
    }
}
