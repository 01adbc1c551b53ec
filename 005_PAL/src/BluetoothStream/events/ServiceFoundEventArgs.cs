/*
 * Event data for a discovered service, extending device event data with that service.
 */
namespace PAL.BluetoothStream.events
{
    public class ServiceFoundEventArgs :DeviceFoundEventArgs{

        public BleService Service { get; private set; }
        public ServiceFoundEventArgs(BleDevice device, BleService service):base(device)
        {
            Service = service;
        }
    }
}
