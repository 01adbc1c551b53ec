using System;
using System.Text.Json.Serialization;
using Torvitec.BleApp.Core.Exceptions;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Represents a key name.
    /// Essentially this is a string with a constraint for the failure mode os not null and not
    /// only whitespace.
    /// </summary>
    [JsonConverter(typeof(NonemptyStringJsonConverter<KeyName>))]
    public class KeyName : NonemptyString
    {
        /// <summary>
        /// Initializes with <paramref name="name"/>.
        /// </summary>
        public KeyName(string name) : base(name)
        {
        }

        /// <summary>
        /// Shortcut for implicit operator.
        /// </summary>
        public static implicit operator KeyName(string name) => new KeyName(name);

        /// <inheritdoc/>
        protected override InvalidStringException NewInvalidStringException(Exception ex) => new InvalidKeyNameException(ex);
    }
}
