/*
 * A LiteDB document that holds the persisted flag for showing mock devices. Id identifies each
 * stored copy, so the persistence service can delete extra copies.
 */
using LiteDB;

namespace Torvitec.BlueControl.Core.Discovery
{
    public class ShouldDiscoverMockDevicesState
    {
        public ShouldDiscoverMockDevicesState()
        {
        }

        public ShouldDiscoverMockDevicesState(bool discover)
        {
            Discover = discover;
        }

        public ObjectId Id { get; set; }

        public bool Discover { get; set; }
    }
}
