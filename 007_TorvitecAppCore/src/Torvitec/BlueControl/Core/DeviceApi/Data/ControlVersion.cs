/*
 * Parses device version strings such as "08.da", optionally prefixed by text and a dash. The
 * original text is kept as FullVersion and the lower-cased core as Version. The core is split into
 * a numeric Major and a Minor computed from its two letters in base 26. Equality and hashing use
 * only Version, while ordering compares Major, then Minor. Implicit conversions let a string stand
 * in for a ControlVersion and back.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Torvitec.BlueControl.Core.DeviceApi.Data.Exceptions;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.DeviceApi.Data
{
    public class ControlVersion : IComparable<ControlVersion>, IEquatable<ControlVersion>
    {
        /// <summary>
        /// Two digits, a dot, then two letters. A match that takes over one second
        /// throws RegexMatchTimeoutException.
        /// </summary>
        private static readonly Regex Validator = new Regex(@"^\d\d\.[a-zA-Z]{2}$", RegexOptions.Compiled, TimeSpan.FromSeconds(1));

        public ControlVersion(string version)
        {
            Guard.NotNull(version, nameof(version));

            this.FullVersion = version;

            // Lower-casing before validation accepts upper-case letters and keeps the letter
            // arithmetic in ParseMinor relative to 'a'.
            version = version.ToLowerInvariant();

            if (version.Contains("-"))
            {
                // Keeps only the segment after the first dash: "abc-08.DA" and "x-08.da-y" both
                // give "08.da".
                version = version.Split('-')[1];
            }

            this.Version = version;

            // On a mismatch the constructor throws, so no instance with an invalid Version exists.
            if (!Validator.IsMatch(version))
            {
                throw new ControlVersionParseException($"Version \"{version}\" was not in the format 00.aa");
            }

            var parts = version.Split('.');

            // Two validated digits, so Major ranges from 0 to 99; "08" gives 8.
            this.Major = int.Parse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture);
            this.Minor = ParseMinor(parts[1]);
        }

        /// <summary>
        /// Goes through the constructor, so an invalid string throws during the conversion.
        /// </summary>
        public static implicit operator ControlVersion(string version) => new ControlVersion(version);

        public static implicit operator string(ControlVersion version) => version.FullVersion;

        public override string ToString() => this.FullVersion;

        public string FullVersion { get; }
        public string Version { get; }

        public int Major { get; }
        public int Minor { get; }

        private static int ParseMinor(string minor)
        {
            // e.g. 08.da..
            // da means: 26*a + b where 'a' is at position 0 and b is at position 1
            // so: 'da' is 3 * 26^1 + 0 * 26^0

            var a = minor[0];
            var b = minor[1];

            // Letters map to 0 to 25, so Minor ranges from 0 ("aa") to 675 ("zz" is 25 * 26 + 25).
            var normalizedA = (a - 'a');
            var normalizedB = (b - 'a');

            return normalizedA * 26 + normalizedB;
        }

        /// <summary>
        /// Equal Version strings return 0 first. A null other sorts below this one. Otherwise Major
        /// decides, then Minor: "08.zz" against "09.aa" gives -1 because 8 &lt; 9.
        /// </summary>
        public int CompareTo(ControlVersion other)
        {
            if (this == other)
            {
                return 0;
            }

            if (other is null)
            {
                return 1;
            }

            var majorComparison = this.Major.CompareTo(other.Major);

            if (majorComparison != 0)
            {
                return majorComparison;
            }

            return this.Minor.CompareTo(other.Minor);
        }

        public static bool operator ==(ControlVersion left, ControlVersion right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(ControlVersion left, ControlVersion right) => !(left == right);

        /// <summary>
        /// Null sorts below every non-null version: null &lt; x is true, null &lt;= anything is
        /// true, null &gt; anything is false, and null &gt;= x holds only when x is null too.
        /// </summary>
        public static bool operator <(ControlVersion left, ControlVersion right)
            => left is null ? right is not null : left.CompareTo(right) < 0;

        public static bool operator <=(ControlVersion left, ControlVersion right)
            => left is null || left.CompareTo(right) <= 0;

        public static bool operator >(ControlVersion left, ControlVersion right)
            => left is not null && left.CompareTo(right) > 0;

        public static bool operator >=(ControlVersion left, ControlVersion right)
            => left is null ? right is null : left.CompareTo(right) >= 0;

        /// <summary>
        /// Only the normalized core is compared, so "a-08.da" and "08.DA" are equal even though
        /// their FullVersion differs; GetHashCode uses the same string to stay consistent.
        /// </summary>
        public bool Equals(ControlVersion other)
        {
            return other is not null && this.Version == other.Version;
        }

        public override bool Equals(Object? obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact runtime type, so an instance of a derived class never equals a
            // base instance through this overload.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((ControlVersion)obj);
        }

        public override int GetHashCode()
        {
            return this.Version == null ? 0 : this.Version.GetHashCode();
        }
    }
}
