namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// Result state of an database operation.
    /// </summary>
    public enum DB_MANAGER_RESULT
    {
        /// <summary>
        /// Database operation succeeded.
        /// </summary>
        SUCCEEDED = 1,
        /// <summary>
        /// Database operation failed.
        /// </summary>
        ERROR = 2
    }
}
