/*
 * Immutable value for a Bluetooth warning, compared by message text and the resolvable flag, so
 * two warnings with the same content count as equal.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// A warning that Bluetooth cannot be used, and whether the user can resolve it.
    /// </summary>
    public class BleAvailabilityWarning : IEquatable<BleAvailabilityWarning>
    {
        public BleAvailabilityWarning(string message, bool userResolvable)
        {
            Guard.NotNull(message, nameof(message));

            Message = message;
            UserResolvable = userResolvable;
        }

        public string Message { get; }

        public bool UserResolvable { get; }

        /// <summary>
        /// String == compares the messages ordinally; a null other gives false.
        /// </summary>
        public bool Equals(BleAvailabilityWarning other) => other is not null && Message == other.Message && UserResolvable == other.UserResolvable;

        public override bool Equals(object obj) => Equals(obj as BleAvailabilityWarning);

        public override int GetHashCode() => HashCode.Combine(Message, UserResolvable);

        /// <summary>
        /// Two nulls are equal; a null left side with a non-null right gives false without calling
        /// Equals.
        /// </summary>
        public static bool operator ==(BleAvailabilityWarning x, BleAvailabilityWarning y) => x is null ? y is null : x.Equals(y);

        public static bool operator !=(BleAvailabilityWarning x, BleAvailabilityWarning y) => !(x == y);
    }
}
