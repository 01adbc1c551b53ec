using Torvitec.BlueControl.Core.Storage;
using JetBrains.Annotations;
using Torvitec.Core;
using LiteDB;
using System.Linq;

namespace Torvitec.BlueControl.Core.Discovery.Storage
{
    /// <summary>
    ///   Represents the service to handle the storage for mock-devices whether they should be discovered or not.
    /// </summary>
    /// <seealso cref="IMockDeviceDiscoveryPersistenceService"/>
    public class MockDeviceDiscoveryPersistenceService : IMockDeviceDiscoveryPersistenceService
    {
        /// <summary>
        ///   Gets the default state whether to discover mock-devices or not.
        /// </summary>
        public const bool DefaultState = true;
        /// <summary>
        /// Holds at most one state document in normal use; PersistState deletes extra documents if
        /// there are any.
        /// </summary>
        private readonly ILiteCollection<ShouldDiscoverMockDevicesState> _collection;

        /// <summary>
        ///   Initializes a new instance of the <see cref="MockDeviceDiscoveryPersistenceService"/> class.
        /// </summary>
        /// <param name="collectionProvider">The provider for database collections.</param>
        /// <exception cref="System.ArgumentNullException">
        ///  collectionProvider
        /// </exception>
        public MockDeviceDiscoveryPersistenceService([NotNull] IDatabaseCollectionProvider collectionProvider)
        {
            Guard.NotNull(collectionProvider, nameof(collectionProvider));
            _collection = collectionProvider.MockDeviceDiscovery;
        }

        /// <summary>
        /// With no stored document the result is true, the same as DefaultState.
        /// </summary>
        public bool ShouldDiscover()
        {
            var stored = Fetch();
            if (stored.Any() == false)
            {
                return true;
            }

            // With several documents, the first in ascending order wins, the same one PersistState
            // updates.
            return stored.First().Discover;
        }

        public void PersistState(bool shouldDiscover)
        {
            var stored = Fetch();
            if (stored.Any() == false)
            {
                // The first write creates the single state document; later writes update it.
                _collection.Insert(new ShouldDiscoverMockDevicesState(shouldDiscover));
            }
            else
            {
                var toUpdate = stored.First();
                toUpdate.Discover = shouldDiscover;
                _collection.Update(toUpdate);

                // delete old doubled data (if there is any)
                for (var i = 1; i < stored.Length; i++)
                {
                    _collection.Delete(stored[i].Id);
                }
            }
        }

        private ShouldDiscoverMockDevicesState[] Fetch()
        {
            Query query = Query.All(Query.Ascending);
            return _collection.Find(query).ToArray();
        }
    }
}
