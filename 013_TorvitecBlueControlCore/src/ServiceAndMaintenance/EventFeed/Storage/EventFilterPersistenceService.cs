/*
 * Stores an on/off flag per event type in a LiteDB collection taken from the collection provider.
 * Reads and writes both go through GetOrCreate, which inserts a default record the first time a
 * type is asked for, so merely reading a type's state also writes to the database.
 */
using Torvitec.BlueControl.Core.Storage;
using Torvitec.Core;
using LiteDB;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Storage {

    public class EventFilterPersistenceService : IEventFilterPersistenceService {
        private readonly ILiteCollection<FilterState> _collectionProviderFilters;

        public EventFilterPersistenceService(IDatabaseCollectionProvider collectionProvider) {
            Guard.NotNull(collectionProvider, nameof(collectionProvider));

            _collectionProviderFilters = collectionProvider.Filters;
        }

        public bool StateForFilter(EventType type) {
            return GetOrCreate(type).Enabled;
        }

        public void PersistStateForFilter(EventType type, bool enabled) {
            var state = GetOrCreate(type);
            state.Enabled = enabled;

            // Update succeeds because GetOrCreate has either found this record or just inserted
            // it.
            _collectionProviderFilters.Update(state);
        }

        private static FilterState DefaultFor(EventType type) {
            // Only Error starts enabled; every other type starts disabled until a state is
            // persisted for it.
            var enabled = type == EventType.Error;

            return new FilterState {
                Event = type,
                Enabled = enabled
            };
        }

        private FilterState GetOrCreate(EventType type) {
            // FindOne returns null when no record for the type exists yet, which triggers the
            // default insert below.
            var state = _collectionProviderFilters.FindOne(f => f.Event == type);

            if (state == null) {
                state = DefaultFor(type);
                _collectionProviderFilters.Insert(state);
            }

            return state;
        }
    }
}
