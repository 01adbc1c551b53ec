using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    ///     This Exception gets thrown when the key exchange over API is not possible. This means: Because there was returned a
    ///     unapplicable key.
    /// </summary>
    public class KeyExchangeException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="KeyExchangeException" /> class.
        ///     Use this non parameterless constructor for a special variation.
        /// </summary>		
        public KeyExchangeException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KeyExchangeException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message to appear in the alert dialog to the user.</param>
        public KeyExchangeException(string message) : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KeyExchangeException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception that has been caught before.</param>
        public KeyExchangeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }
}
