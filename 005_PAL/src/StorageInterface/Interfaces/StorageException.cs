namespace PAL.StorageInterface.Interfaces
{
  /// <summary>
  /// Something went bad
  /// </summary>
  public class StorageException : System.Exception
  {

    /// <summary>
    /// Raised by Storage.Create for missing SQLite options, carrying only a message.
    /// </summary>
    public StorageException(string message) : base(message)
    {
    }
  }
}
