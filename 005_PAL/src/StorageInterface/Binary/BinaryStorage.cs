using PAL.StorageInterface.Cached;
using PAL.StorageInterface.Interfaces;

namespace PAL.StorageInterface.Binary
{
    /// <summary>
    /// The raw storage. It is given no location (Storage.Create passes none), so it keeps its
    /// tables in memory as the cached storage does.
    /// </summary>
    public class BinaryStorage : CachedStorage
    {
        public override StorageType StorageType => StorageType.RAW;
    }
}
