/*
 * Value type describing one device warning: main and sub group, timestamp, priority and a hint
 * text, with equality that leaves the hint out.
 */
using System;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public struct WarningInformation : IEquatable<WarningInformation>
    {
        public WarningGroupInformation MainGroup { get; }
        public WarningGroupInformation SubGroup { get; }
        public DateTimeOffset Timestamp { get; }
        public WarningPriority Priority { get; }
        public string Hint { get; }
        /// <summary>
        /// A sub group number of 0 means the warning has no sub warning.
        /// </summary>
        public bool HasSubWarning => SubGroup.Number != 0;

        // Methods, Constructors, destructors, operators
        public WarningInformation(WarningGroupInformation mainGroup, WarningGroupInformation subGroup,
            DateTimeOffset timestamp, WarningPriority priority, string hint)
        {
            MainGroup = mainGroup;
            SubGroup = subGroup;
            Timestamp = timestamp;
            Priority = priority;
            Hint = hint;
        }

        public override string ToString()
        {
            string icon = Priority == WarningPriority.Error ? "⚠️" : "ℹ️";
            // For main 3 and sub 0 the code reads 3.0; the icon is the warning sign only for Error
            // priority and the info sign for every other priority.
            return $"{icon} Code: {MainGroup.Number}.{SubGroup.Number} | @{Timestamp} | {MainGroup.Description} - {SubGroup.Description}";
        }

        public override int GetHashCode()
        {
            // Hint is excluded here as in Equals, so warnings differing only in hint are equal and
            // hash alike; bits shifted past the top of the int are dropped.
            return MainGroup.GetHashCode() ^ (SubGroup.GetHashCode() << 8) ^ Timestamp.GetHashCode() ^ ((int)Priority << 16);
        }

        public override bool Equals(object obj)
        {
            if (obj is WarningInformation other)
                return Equals(other);
            return false;
        }

        public bool Equals(WarningInformation other)
        {
            return MainGroup.Equals(other.MainGroup) && SubGroup.Equals(other.SubGroup) && Timestamp.Equals(other.Timestamp) && Priority.Equals(other.Priority);
        }

        public static bool operator ==(WarningInformation a, WarningInformation b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(WarningInformation a, WarningInformation b)
        {
            return !a.Equals(b);
        }
    }
}
