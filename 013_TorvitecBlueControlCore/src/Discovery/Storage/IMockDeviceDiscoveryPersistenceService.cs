/*
 * Reads and stores one boolean that decides whether mock devices are discovered.
 */
namespace Torvitec.BlueControl.Core.Discovery.Storage
{
    public interface IMockDeviceDiscoveryPersistenceService
    {
        bool ShouldDiscover();

        void PersistState(bool shouldDiscover);
    }
}
