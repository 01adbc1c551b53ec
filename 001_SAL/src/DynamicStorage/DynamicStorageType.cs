namespace SAL.DynamicStorage
{
    /// <summary>
    /// Determines dynamic storage type
    /// </summary>
    internal enum DynamicStorageType
    {
        /// <summary>
        /// Cached dynamic storage without any other 
        /// </summary>
        Cached,
        /// <summary>
        /// Implicit values: Cached is 0, Binary 1, Database 2 and File 3.
        /// </summary>
        Binary,
        Database,
        File
    }
}
