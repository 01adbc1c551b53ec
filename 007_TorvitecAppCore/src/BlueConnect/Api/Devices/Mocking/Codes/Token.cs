using System;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes
{
    /// <summary>
    /// One colon-separated part of a mock code; tokens compare without regard to case.
    /// </summary>
    public readonly struct Token : IEquatable<Token>
    {
        public Token(string value)
        {
            Guard.NotNull(value, nameof(value));
            Value = value.Trim().ToLowerInvariant();
        }

        public string Value { get; }

        public bool Equals(Token other) => string.Equals(Value, other.Value, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is Token other && Equals(other);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value;
    }
}
