/*
 * Wraps a string that must not be null, empty or whitespace-only, and stores it trimmed with every
 * run of whitespace collapsed to one space. The constructor calls the virtual SetValue. SetValue
 * checks the input with Guard, turns any failure into the subclass-specific exception from
 * NewInvalidStringException, and then stores SanitizeValue's result in _value. Subclasses can
 * override either step. Because the call comes from the base constructor, an override runs before
 * the subclass's own constructor body. Two instances are equal only when they share the same
 * runtime type and text.
 */
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.Core;
using System;
using System.Text.RegularExpressions;

namespace Torvitec.BleApp.Core.Models
{
    public abstract class NonemptyString
    {

        protected abstract InvalidStringException NewInvalidStringException(Exception ex);

        protected string _value;

        protected NonemptyString(string value)
        {
            SetValue(value);
        }

        public override string ToString()
        {
            return _value;
        }

        public static implicit operator string(NonemptyString value) => value._value;

        public override bool Equals(object obj)
        {
            // Comparing runtime types keeps two subclasses holding the same text from counting as
            // equal.
            return (obj is not null) && GetType() == obj.GetType() && ToString() == obj.ToString();
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        protected virtual void SetValue(string value)
        {
            try
            {
                Guard.NotNullOrWhiteSpace(value, nameof(value), "The given string value is empty or consists of whitespace only");
            }
            catch (Exception ex)
            {
                // Callers see only the subclass exception, with the Guard failure wrapped inside
                // it.
                throw NewInvalidStringException(ex);
            }

            _value = SanitizeValue(value);
        }

        private static readonly Regex WhitespaceCharsRegex = new Regex("\\s+");

        protected virtual string SanitizeValue(string value)
        {

            value = value.Trim();

            // Trimming happens first, so "  a \t\n b  " becomes "a b".
            value = WhitespaceCharsRegex.Replace(value, " ");

            return value;
        }
    }
}
