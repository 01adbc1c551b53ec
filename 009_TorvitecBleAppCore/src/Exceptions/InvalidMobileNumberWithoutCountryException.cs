namespace Torvitec.BleApp.Core.Exceptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Torvitec.App.Core.Exceptions;

    /// <summary>
    ///     Exception thrown when we have a country code and the mobile number without the country code is invalid.
    /// </summary>
    public class InvalidMobileNumberWithoutCountryException : InvalidStringException
    {
        /// <inheritdoc />
        public override string ValidityRulesHint => String.Empty;

        /// <inheritdoc />
        public InvalidMobileNumberWithoutCountryException(Exception innerException)
            : base(innerException is FormatException
                    ? "error_mobile_number_incorrect_format"
                    : "error_mobile_number_is_empty",
                innerException)
        {
        }
    }
}
