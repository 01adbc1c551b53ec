using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    ///     This Exception gets thrown when the request of an API has no fulfillment because the target will always create a repellent reaction. The throwing function shall keep its state and do nothing else.
    ///     This Exception is named "ApiCallException", because it expresses the case of a rejection because the API does not permit this.
    /// </summary>
    public class ApiCallException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApiCallException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        public ApiCallException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApiCallException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message to appear in the alert dialog to the user.</param>
        public ApiCallException(string message) : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApiCallException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception that has been caught before.</param>
        public ApiCallException(string message, Exception innerException) : base(message, innerException)
        {
        }
        #endregion
    }
}
