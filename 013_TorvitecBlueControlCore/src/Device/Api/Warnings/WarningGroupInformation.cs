/*
 * Pairs a warning group number with its description as an immutable value. Two values are equal
 * only when both the number and the exact description text match. WarningInformation takes one for
 * the main group and one for the sub group.
 */
using Torvitec.Core;
using System;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public struct WarningGroupInformation : IEquatable<WarningGroupInformation>
    {
        public byte Number { get; }

        public string Description { get; }

        public WarningGroupInformation(byte number, string description)
        {
            Guard.NotNull(description, nameof(description));

            Number = number;
            Description = description;
        }

        public override string ToString()
        {
            return $"{Number} {Description}";
        }

        /// <summary>
        /// Combines both fields, so values that are equal under Equals produce the same hash.
        /// Description uses the default string hash, which agrees with the ordinal comparison
        /// below.
        /// </summary>
        public override int GetHashCode()
        {
            return Number.GetHashCode() ^ Description.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            return obj is WarningGroupInformation information
                && Equals(information);
        }

        public bool Equals(WarningGroupInformation other)
        {
            // The ordinal comparison makes descriptions that differ only in case unequal, so (3,
            // "Motor") and (3, "motor") differ.
            return Number.Equals(other.Number) && Description.Equals(other.Description, System.StringComparison.Ordinal);
        }

        public static bool operator ==(WarningGroupInformation a, WarningGroupInformation b) => a.Equals(b);

        public static bool operator !=(WarningGroupInformation a, WarningGroupInformation b) => !a.Equals(b);
    }
}
