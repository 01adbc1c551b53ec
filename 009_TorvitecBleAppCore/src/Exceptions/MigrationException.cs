using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    /// Contains information on an exception raised during migration 
    /// </summary>
    public class MigrationException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="MigrationException" /> class.
        ///     Use this non parameterless constructor for a special variation.
        /// </summary>		
        public MigrationException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MigrationException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message to appear in the alert dialog to the user.</param>
        public MigrationException(string message) : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MigrationException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception that has been caught before.</param>
        public MigrationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }
}
