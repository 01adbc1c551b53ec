namespace Torvitec.BleApp.Core.Exceptions
{
    using System;

    /// <summary>
    /// Exception to denote that the given number is invalid.
    /// </summary>
    /// <seealso cref="Torvitec.BleApp.Core.Exceptions.InvalidStringException" />
    public class InvalidPhoneException : InvalidStringException
    {
        /// <summary>
        /// Gets the validity rules hint for the phone number.
        /// </summary>
        public override string ValidityRulesHint => Torvitec.BleApp.Core.Strings.HintAllowedPhoneNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidPhoneException" /> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        public InvalidPhoneException(Exception innerException)
            : base("invalid_phone_error", innerException)
        {
        }
    }
}
