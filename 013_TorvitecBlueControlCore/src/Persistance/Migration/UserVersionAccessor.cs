/*
 * Adapts the collection provider's UserVersion property to the int property accessor that the
 * migration manager uses to read and store the version number.
 */
using Torvitec.App.Core;
using Torvitec.App.Core.Migration;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Storage;
using IDatabaseCollectionProvider = Torvitec.BlueControl.Core.Storage.IDatabaseCollectionProvider;

namespace Torvitec.BlueControl.Core.Persistance.Migration
{
    public class UserVersionAccessor : IPropertyAccessor<int>
    {
        private readonly IDatabaseCollectionProvider _collectionProvider;
        private readonly string _property;

        public UserVersionAccessor(IDatabaseCollectionProvider collectionProvider)
        {
            Guard.NotNull(collectionProvider, nameof(collectionProvider));

            _collectionProvider = collectionProvider;
        }

        public int Get()
        {
            return _collectionProvider.UserVersion;
        }

        public int Set(int value)
        {
            // Returns the value just assigned, as the assignment expression yields it, not the
            // version held before.
            return _collectionProvider.UserVersion = value;
        }
    }
}
