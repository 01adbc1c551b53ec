/*
 * Holds a changed challenge as a byte array; the constructor stores the given array reference
 * itself.
 */
namespace SAL.BlueConnect.API.Devices.BluetoothDevice
{
    /// <summary>
    /// Eventargument Klasse
    /// </summary>
    public class ChallengeChangedEventArgs
    {
        public byte[] Challenge { get; }

        public ChallengeChangedEventArgs(byte[] challenge)
        {
            this.Challenge = challenge;
        }
    }
}
