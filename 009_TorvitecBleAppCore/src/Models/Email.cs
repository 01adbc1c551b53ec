/*
 * Holds an email string that passes a regex test and then a guard plus MailAddress parse, and is
 * sanitized before storing. Failures surface as InvalidEmailException; the implicit conversion
 * from string goes through the constructor, so assigning a bad string can throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Validation;
using Torvitec.Core;
using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.Models
{
    [JsonConverter(typeof(NonemptyStringJsonConverter<Email>))]
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Reviewed.")]
    public class Email : NonemptyString
    {
        public Email(string name) : base(name) { }

        public static implicit operator Email(string name)
        {
            return new Email(name);
        }

        protected override InvalidStringException NewInvalidStringException(Exception ex)
        {
            return new InvalidEmailException(ex);
        }

        protected override void SetValue(string name)
        {
            // A regex rejection throws with no inner exception, unlike the wrapped failures below.
            if(!RegexUtilities.IsValidEmail(name))
            {
                throw new InvalidEmailException();
            }
            
            try
            {
                Guard.NotNullOrWhiteSpace(name, "name", $"The given name is empty or consists of whitespace only");
                // The parsed address is discarded; only whether parsing throws matters.
                new System.Net.Mail.MailAddress(name);
            }
            catch (Exception e)
            {
                throw NewInvalidStringException(e);
            }

            _value = SanitizeValue(name);
        }
    }
}
