namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// Types for each database row element.
    /// </summary>
    public enum DbValueType
    {
        /// <summary>
        /// String type.
        /// </summary>
        StringValue = 1,
        /// <summary>
        /// Double type.
        /// </summary>
        DoubleValue = 2,
        /// <summary>
        /// Integer type.
        /// </summary>
        IntValue = 3,
        /// <summary>
        /// Byte array type.
        /// </summary>
        BlobValue = 4,
        /// <summary>
        /// System.DateTime type.
        /// </summary>
        DateTimeValue = 5,
        /// <summary>
        /// Primary key type.
        /// </summary>
        PrimaryKeyValue = 6
    }
}
