namespace PAL.StorageInterface.Interfaces
{
    /// <summary>
    /// Storage backends a store can be created with.
    /// </summary>
    public enum StorageType
    {
        SQLITE, RAW, XML, JSON, MEMORY,
        // the names SAL's callers use for the same kinds
        Relational = SQLITE, Database = SQLITE, BINARY = RAW, BinaryFile = RAW, XmlFile = XML, Cached = MEMORY, DEVELOPMENT = MEMORY

    }
}
