using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SAL.DynamicStorage
{
    /// <summary>
    /// Interface for dynamic storage manager using a provider pattern
    /// </summary>
    public interface IDynamicStorageManager<T> where T : class, IStorageObject, new()
    {
        /// <summary>
        /// Adds the specific entry or entries
        /// Overrides existing data with same rowId
        /// </summary>
        void Set(params T[] data);

        /// <summary>
        /// Adds the specific entry or entries asynchronously
        /// Overrides existing data with same rowId
        /// </summary>
        Task SetAsync(params T[] data);

        /// <summary>
        /// Gets the whole data array
        /// </summary>
        /// <returns></returns>
        T[] Get();

        /// <summary>
        /// Gets the whole data array asynchronously
        /// </summary>
        /// <returns></returns>
        Task<T[]> GetAsync();

        /// <summary>
        /// Gets the entry for a specific row id
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        T GetEntryForRowId(Guid rowId);

        /// <summary>
        /// Removes the entry
        /// </summary>
        /// <param name="storageObject"></param>
        /// <returns></returns>
        bool Remove(ref T storageObject);

        /// <summary>
        /// Removes the entry asynchronously
        /// </summary>
        /// <param name="storageObject"></param>
        /// <returns></returns>
        Task<bool> RemoveAsync(T storageObject);

        /// <summary>
        /// Removes all entries asynchronously
        /// </summary>
        /// <returns></returns>
        Task RemoveAllAsync();

        /// <summary>
        /// Determines if row id exists in storage
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        bool HasRowId(Guid rowId);

        /// <summary>
        /// Gets the possible data types that this instance can handle
        /// </summary>
        IList<Type> SerializableDataTypes { get; }
    }
}
