/*
 * Validates a phone number against a country calling code and stores only its national part,
 * without leading zeros. Both SetValue overloads resolve the libphonenumber PhoneNumberUtil from
 * the MvvmCross IoC container, so that container must be set up before an instance is built. The
 * two overloads differ only in the region used for parsing: the given condition or the default of
 * 49. Every parse or validation failure is rethrown as the type-specific invalid-string exception
 * wrapping a FormatException.
 */
using System;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.Core;
using MvvmCross;
using PhoneNumbers;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Represents a mobile number without its associated country code.
    /// </summary>
    public class MobileNumberWithoutCountry : ConditionalNonemptyString<int>
    {
        /// <summary>
        /// A country calling code, not a region name; it is turned into a region code through
        /// PhoneNumberUtil before parsing.
        /// </summary>
        private const int _defaultRegion = 49;

        /// <summary>
        /// Set after the base constructor returns. Both SetValue overloads take their region from
        /// the condition argument or _defaultRegion, not from this field.
        /// </summary>
        private int _mobileNumberRegionCode;

        /// <summary>
        /// Initializes with <paramref name="number"/>.
        /// </summary>
        ///
        /// <param name="number">The mobile number, e.g: <code>017012345678</code>.</param>
        /// <param name="region">The country code, e.g: <code>49</code>. Set to <code>49</code> by default</param> (germany).
        public MobileNumberWithoutCountry(string number, int region) : base(number, region)
        {
            this._mobileNumberRegionCode = region;
        }

        /// <inheritdoc/>
        protected override InvalidStringException NewInvalidStringException(Exception ex) => new InvalidMobileNumberWithoutCountryException(ex);

        /// <inheritdoc/>
        protected override void SetValue(string value, int condition)
        {
            // Null or whitespace input is reported through the type-specific exception, with the
            // guard's exception as its cause.
            try
            {
                Guard.NotNullOrWhiteSpace(value, nameof(value));
            }
            catch (Exception ex)
            {
                throw this.NewInvalidStringException(ex);
            }

            try
            {
                var phoneNumberUtil = Mvx.IoCProvider.Resolve<PhoneNumberUtil>();
                // The calling code is mapped to a region code, which serves as the default region
                // for numbers written without an international prefix.
                var regionCode = phoneNumberUtil.GetRegionCodeForCountryCode(condition);
                var number = phoneNumberUtil.Parse(value, regionCode);

                // A number that parses but fails validity rules is thrown here and turned into a
                // FormatException by the catch below.
                if (!phoneNumberUtil.IsValidNumber(number))
                {
                    throw new Exception();
                }

                if (number.HasNationalNumber)
                {
                    // NationalNumber is numeric and excludes the country code. Example: if
                    // "017012345678" with region 49 is accepted, it parses to national number
                    // 17012345678 and is stored as "17012345678".
                    this._value = this.SanitizeValue(number.NationalNumber.ToString());
                }
                else
                {
                    this._value = this.SanitizeValue(value);
                }
            }
            catch (Exception)
            {
                var ex = new FormatException(
                    $"'{value}' does not match a valid phone number.");
                throw this.NewInvalidStringException(ex);
            }
        }

        /// <summary>
        /// Same flow as the overload above, but the region is always _defaultRegion.
        /// </summary>
        protected override void SetValue(string value)
        {
            try
            {
                Guard.NotNullOrWhiteSpace(value, nameof(value));
            }
            catch (Exception ex)
            {
                throw this.NewInvalidStringException(ex);
            }

            try
            {
                var phoneNumberUtil = Mvx.IoCProvider.Resolve<PhoneNumberUtil>();
                var regionCode = phoneNumberUtil.GetRegionCodeForCountryCode(_defaultRegion);
                var number = phoneNumberUtil.Parse(value, regionCode);

                if (!phoneNumberUtil.IsValidNumber(number))
                {
                    throw new Exception();
                }

                if (number.HasNationalNumber)
                {
                    this._value = this.SanitizeValue(number.NationalNumber.ToString());
                }
                else
                {
                    this._value = this.SanitizeValue(value);
                }
            }
            catch (Exception)
            {
                var ex = new FormatException(
                    $"'{value}' does not match a valid phone number.");
                throw this.NewInvalidStringException(ex);
            }
        }

        /// <summary>
        /// Shortcut for implicit operator.
        /// </summary>
        public static implicit operator MobileNumberWithoutCountry(string name) => new MobileNumberWithoutCountry(name, _defaultRegion);

        /// <inheritdoc/>
        protected override string SanitizeValue(string value) => value.TrimStart('0');
    }
}
