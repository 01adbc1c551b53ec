using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    /// Plain exception with the three standard constructors. Per their docs, the message may appear
    /// in an alert shown to the user.
    /// </summary>
    public class IncompleteDeviceDataException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="IncompleteDeviceDataException" /> class.
        ///     Use this non parameterless constructor for a special variation.
        /// </summary>		
        public IncompleteDeviceDataException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="IncompleteDeviceDataException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message to appear in the alert dialog to the user.</param>
        public IncompleteDeviceDataException(string message) : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="IncompleteDeviceDataException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception that has been caught before.</param>
        public IncompleteDeviceDataException(string message, Exception innerException) : base(message,
                                                                                              innerException)
        {
        }

        #endregion
    }
}
