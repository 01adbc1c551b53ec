namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// Indicates the way how a SQLite database should be opened.
    /// </summary>
    public enum DB_MANAGER_OPTIONS
    {
        /// <summary>
        /// Open/create the SQLite database as read-write.
        /// </summary>
        OPEN_READ_WRITE = 1,
        /// <summary>
        /// Open/create the SQLite database as read only.
        /// </summary>
        OPEN_READ_ONLY = 2
    }
}
