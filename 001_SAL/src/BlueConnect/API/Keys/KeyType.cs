namespace SAL.BlueConnect.API.Keys
{
    /// <summary>
    /// Enumeration encapsulating possible key types
    /// </summary>
    public enum KeyType
    {
        /// <summary>
        /// Implicit values from 0 to 7 in declaration order. UNKNOWN is last, so adding a type
        /// before it changes UNKNOWN's number.
        /// </summary>
        ROOT_KEY,
        USER_KEY,
        ONE_TIME_KEY,
        REGISTER_KEY,
        ACCESS_CODE_KEY,
        ROOT_ACCESS_KEY,
        PUBLIC_REGISTRATION_KEY,
        UNKNOWN
    }
}
