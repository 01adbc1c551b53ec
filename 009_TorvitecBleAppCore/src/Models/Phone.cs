namespace Torvitec.BleApp.Core.Models
{
    using Exceptions;
    using Torvitec.BleApp.Core;
    using Torvitec.Core;
    using System;
    using System.Text.RegularExpressions;

    //https://www.regextester.com/17 - phone number matching countries
    /// <summary>
    /// The phone number value
    /// </summary>
    public class Phone : NonemptyString
    {
        // used regex string for matching phone numbers from all countries
        private const string _regex = @"^((\+|00|011)[1-9]\d{0,2}\d{4,12}|01[5-7]\d{8,9})\s*$";

        // private member for returning the regex as the property field
        private readonly Regex _phoneNumberRegex = new Regex(_regex);

        /// <summary>
        /// Initializes a new instance of the <see cref="Phone"/> class.
        /// </summary>
        /// <param name="number">The number.</param>
        public Phone(string number) : base(number)
        {
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="string"/> to <see cref="Phone"/>.
        /// </summary>
        /// <param name="name">The number.</param>
        public static implicit operator Phone(string name) => new Phone(name);

        /// <summary>
        /// Defintion of the <see cref="InvalidPhoneException"/> from base class
        /// </summary>
        /// <param name="ex">The ex.</param>
        protected override InvalidStringException NewInvalidStringException(Exception ex) =>
            new InvalidPhoneException(ex);

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <exception cref="InvalidPhoneException">
        /// The value '" + value + "' does not match the regex '" + _regex + "'."
        /// </exception>
        protected override void SetValue(string value)
        {
            try
            {
                // A whitespace or null value is wrapped in InvalidPhoneException, so callers see
                // one exception type for every invalid phone input.
                Guard.NotNullOrWhiteSpace(value, nameof(value),
                    "Value cannot be a whitespace string");
            }
            catch (Exception ex)
            {
                throw NewInvalidStringException(ex);
            }

            // A number matches either with an international prefix "+", "00" or "011" and 5 to 15
            // digits after it, or as a national "015", "016" or "017" number; trailing whitespace
            // is allowed.
            if (_phoneNumberRegex.IsMatch(value))
            {
                // The stored form swaps "+" for "00", so "+4917012345678" is kept as
                // "004917012345678", and two inputs that differ only in prefix then compare equal.
                _value = SanitizeValue(value);
            }
            else
            {
                var ex = new FormatException("'" + value + "' does not match the regex " +
                    $"{_phoneNumberRegex}.");
                throw NewInvalidStringException(ex);
            }
        }

        /// <summary>
        /// Sanitizes the value for storing to ensure e.g., the correct trim.
        /// Example, if you convert a double value to interna precision, the transformation does not
        /// lead e.g., to input value of 1.909999999999999, but to value of 1.9.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string SanitizeValue(string value)
        {
            // needed for backwards compatibility of torvitec representation
            return base.SanitizeValue(value).Replace("+", "00");
        }
    }
}
