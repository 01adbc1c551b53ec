using System;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// A validity span from <see cref="From"/> to <see cref="Until"/>; an Until of
    /// <see cref="NegativeInfiniteDate"/> has no end, as in the key chain.
    /// </summary>
    public readonly struct DateTimeSpan : IEquatable<DateTimeSpan>
    {
        /// <summary>
        /// The start the device counts its timestamps from.
        /// </summary>
        public static DateTime ReferenceStart { get; } = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The key chain's mark for the open end of a user key (it encodes it as the all-ones,
        /// i.e. -1, timestamp).
        /// </summary>
        public static DateTime NegativeInfiniteDate { get; } = DateTime.MaxValue;

        public DateTimeSpan(DateTime from, DateTime until)
        {
            if (until != NegativeInfiniteDate && until < from)
            {
                throw new ArgumentException($"The span must not end ({until}) before it starts ({from})", nameof(until));
            }

            From = from;
            Until = until;
        }

        public DateTime From { get; }

        public DateTime Until { get; }

        /// <summary>
        /// True when the moment lies within the span, both ends included.
        /// </summary>
        public bool Contains(DateTime moment) => moment >= From && (Until == NegativeInfiniteDate || moment <= Until);

        /// <summary>
        /// True when the span starts and ends on the same day.
        /// </summary>
        public bool IsSameDay() => Until != NegativeInfiniteDate && From.Date == Until.Date;

        /// <summary>
        /// The span lies wholly after the moment.
        /// </summary>
        public static bool operator >(DateTimeSpan span, DateTime moment) => span.From > moment;

        /// <summary>
        /// The span lies wholly before the moment.
        /// </summary>
        public static bool operator <(DateTimeSpan span, DateTime moment) => span.Until != NegativeInfiniteDate && span.Until < moment;

        public bool Equals(DateTimeSpan other) => From == other.From && Until == other.Until;

        public override bool Equals(object obj) => obj is DateTimeSpan other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(From, Until);

        public override string ToString() => $"{From} - {(Until == NegativeInfiniteDate ? "unlimited" : Until.ToString())}";
    }
}
