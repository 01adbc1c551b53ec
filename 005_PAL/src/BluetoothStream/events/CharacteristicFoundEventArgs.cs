/*
 * Event data for one discovered characteristic, which also carries the device and service
 * inherited from ServiceFoundEventArgs.
 */
namespace PAL.BluetoothStream.events
{
    public class CharacteristicFoundEventArgs : ServiceFoundEventArgs
    {
        public BleCharacteristic Characteristic { get; private set; }

        public CharacteristicFoundEventArgs(BleDevice device, BleService service, BleCharacteristic characteristic) :
            base(device, service)
        {
            Characteristic = characteristic;
        }
    }
}
