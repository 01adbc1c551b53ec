namespace SAL.BlueConnect.API.Keys
{
    /// <summary>
    /// Enumeration encapsulating possible key types
    /// </summary>
    public enum KeyType
    {
        /// <summary>
        /// Implicit values from 0 to 12 in declaration order. TIME_CLOCK_KEY and the kinds after
        /// it come after UNKNOWN, so the numbers stored before them stay the same.
        /// </summary>
        ROOT_KEY,
        USER_KEY,
        ONE_TIME_KEY,
        REGISTER_KEY,
        ACCESS_CODE_KEY,
        ROOT_ACCESS_KEY,
        PUBLIC_REGISTRATION_KEY,
        UNKNOWN,
        TIME_CLOCK_KEY,
        GUEST_KEY,
        BIOMETRIC_KEY,
        ENOCEAN_KEY,
        ALARM_KEY
    }
}
