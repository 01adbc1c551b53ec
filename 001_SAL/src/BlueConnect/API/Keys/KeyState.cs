using System;

namespace SAL.BlueConnect.API.Keys
{
    /// <summary>
    /// Enumeration encapsulating possible states of an key
    /// </summary>
    [Flags]
    public enum KeyState
    {
        /// <summary>
        /// Indication of an invalid/unverified key
        /// </summary>
        KEY_IS_NOT_VALID = 0x00,

        /// <summary>
        /// The key is blocked by an administrator shared among all devices
        /// </summary>
        KEY_BLOCKED_BY_ADMIN_BLOCK = 0x01,

        /// <summary>
        /// The end date has been reached
        /// </summary>
        KEY_VALIDITY_OUT_OF_TIME = 0x02,

        /// <summary>
        /// The start date has not reached
        /// </summary>
        KEY_VALIDITY_START_NOT_REACHED = 0x04,

        /// <summary>
        /// The key is blocked on an device based on its configuration
        /// </summary>
        KEY_BLOCKED_ON_DEVICE = 0x08,

        /// <summary>
        /// The key is used. This is presumably not to use
        /// </summary>
        KEY_USED = 0x10,

        /// <summary>
        /// The key is valid
        /// </summary>
        KEY_IS_VALID = 0x20,

        /// <summary>
        /// The key's signature is invalid. Therefore it will be known as invalid key
        /// </summary>
        KEY_SIGNATURE_INVALID = 0x40,
    }
}
