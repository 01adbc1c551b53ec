/*
 * Password is a NonemptyString that replaces the base check with its own. It needs a non-null
 * value of at least six characters and stores it exactly as given, without trimming or collapsing
 * whitespace. Every failure comes out as InvalidPasswordException, and the JSON converter
 * attribute lets it serialize through NonemptyStringJsonConverter.
 */
using System;
using System.Text.Json.Serialization;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
	[JsonConverter(typeof(NonemptyStringJsonConverter<Password>))]
	public class Password : NonemptyString
    {
        public Password(string name) : base(name)
        {
        }

        public static implicit operator Password(string name) => new Password(name);

        protected override InvalidStringException NewInvalidStringException(Exception ex)
        {
            return new InvalidPasswordException(ex);
        }

        protected override void SetValue(string name)
        {

            try
            {
                Guard.NotNull(name, nameof(name), "The given password is empty");

                // Whitespace counts toward the length, so six spaces pass while "abc12" fails.
                if (name.Length < 6)
                {
                    throw NewInvalidStringException(null);
                }
            }
            catch (Exception ex)
            {
                throw NewInvalidStringException(ex);
            }

            _value = name;
        }

        protected override string SanitizeValue(string name)
        {
            return name;
        }
    }
}
