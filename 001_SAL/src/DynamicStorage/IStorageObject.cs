using System;

namespace SAL.DynamicStorage
{
    /// <summary>
    /// Marker Interface for object in storage
    /// </summary>
    public interface IStorageObject
    {
        /// <summary>
        /// Gets or sets the row id of the dynamic storage object
        /// Used through the dynamic storage manager
        /// </summary>
        Guid RowID { get; set; }
    }
}
