/*
 * Turns a Bluetooth LE availability state into a message string.
 */
namespace Torvitec.BlueControl.Core.Bluetooth
{
    public interface IBleAvailabilityStateToMessageConverter
    {
        string Convert(BleAvailabilityState availabilityState);
    }
}
