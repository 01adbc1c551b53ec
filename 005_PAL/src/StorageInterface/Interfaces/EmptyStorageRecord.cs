namespace PAL.StorageInterface.Interfaces
{
  /// <summary>
  /// An empty record that stores nothing and returns default values only
  /// </summary>
  public class EmptyStorageRecord : StorageRecord
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="T:PAL.StorageInterface.Interfaces.EmptyStorageRecord"/> class
    /// </summary>
    /// <param name="table">The table this record gets created for</param>
    public EmptyStorageRecord(StorageTable table) : base(table)
    {
    }

    /// <summary>
    /// Returns default(T) of the requested type
    /// </summary>
    public override T Get<T>(string key)
    {
      // A value type such as int yields 0, never null.
      return default(T);
    }

    /// <summary>
    /// Sets the key to value (it does nothing to the original record)
    /// </summary>
    /// <returns>This</returns>
    public override StorageRecord Set<T>(string key, T value)
    {
      return this;
    }
  }
}
