using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    ///     This Exception gets thrown when the repository has an excpetion.
    /// </summary>
    public class RepositoryException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="RepositoryException" /> class.
        ///     Use this non parameterless constructor for a special variation.
        /// </summary>		
        public RepositoryException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RepositoryException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message to appear in the alert dialog to the user.</param>
        public RepositoryException(string message) : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RepositoryException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception that has been caught before.</param>
        public RepositoryException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }
}
