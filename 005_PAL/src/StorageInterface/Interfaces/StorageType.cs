namespace PAL.StorageInterface.Interfaces
{
    /// <summary>
    /// Storage backends a store can be created with.
    /// </summary>
    public enum StorageType
    {
        SQLITE, RAW, XML, JSON, MEMORY

    }
}
