using System;
using System.Text.RegularExpressions;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Represents a mobile number.
    /// </summary>
    public class MobileNumber : NonemptyString
    {
        private Regex _phoneNumberRegex;

        /// <summary>
        /// Gets the regex that the phone number is matched with in <see cref="SetValue(string)"/>.
        /// It is possible to overwrite this getter to modify the matching behaviour.
        /// </summary>
        /// <para>
        /// From https://docs.microsoft.com/dotnet/api/microsoft.visualstudio.testtools.webtest.extractregularexpression.regularexpression
        /// </para>
        protected internal virtual string PhoneNumberRegex
        {
            get
            {
                // Accepts +, 00 or 011 followed by 5 to 15 digits, or 015, 016 or 017 followed by
                // 8 or 9 digits. Trailing whitespace is allowed, leading whitespace is not.
                return @"^((\+|00|011)[1-9]\d{0,2}\d{4,12}|01[5-7]\d{8,9})\s*$";
            }
        }

        /// <summary>
        /// Initializes with <paramref name="number"/>.
        /// </summary>
        public MobileNumber(string number) : base(number)
        {
        }

        /// <summary>
        /// Shortcut for implicit operator.
        /// </summary>
        public static implicit operator MobileNumber(string name) => new MobileNumber(name);

        /// <inheritdoc/>
        protected override InvalidStringException NewInvalidStringException(Exception ex) => new InvalidMobileNumberException(ex);

        /// <inheritdoc/>
        protected override void SetValue(string value)
        {
            // The pattern is read from the virtual property on every call, so an override in a
            // subclass takes effect.
            this._phoneNumberRegex = new Regex(this.PhoneNumberRegex);

            try
            {
                Guard.NotNullOrWhiteSpace(value, nameof(value));
            }
            catch (Exception ex)
            {
                throw this.NewInvalidStringException(ex);
            }

            if (this._phoneNumberRegex.IsMatch(value))
            {
                // After base sanitizing, '+' becomes '00', e.g. +4917012345678 becomes
                // 004917012345678.
                this._value = this.SanitizeValue(value);
            }
            else
            {
                var ex = new FormatException(
                    $"'{value}' does not match the regex {this._phoneNumberRegex.ToString()}."
                    );
                throw this.NewInvalidStringException(ex);
            }
        }

        /// <inheritdoc/>
        protected override string SanitizeValue(string value) => base.SanitizeValue(value).Replace("+", "00");
    }

}
