namespace SAL.BlueConnect.API.Keys
{
    /// <summary>
    /// Enumeration encapsulating possible key types
    /// </summary>
    public enum KeyType
    {
        /// <summary>
        /// Implicit values from 0 to 8 in declaration order. TIME_CLOCK_KEY comes after UNKNOWN,
        /// so the numbers stored before it stay the same.
        /// </summary>
        ROOT_KEY,
        USER_KEY,
        ONE_TIME_KEY,
        REGISTER_KEY,
        ACCESS_CODE_KEY,
        ROOT_ACCESS_KEY,
        PUBLIC_REGISTRATION_KEY,
        UNKNOWN,
        TIME_CLOCK_KEY
    }
}
