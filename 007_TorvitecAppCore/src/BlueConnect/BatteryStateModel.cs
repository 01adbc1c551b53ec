using System;

namespace Torvitec.App.Core.BlueConnect
{
    public class BatteryStateModel : IEquatable<BatteryStateModel>
    {
        public bool IsCharging { get; }
        public int ChargeLevel { get; }

        /// <summary>
        /// None is the pair (false, 101). Each access creates a new instance, so compare with == or
        /// Equals, never by reference.
        /// </summary>
        public static BatteryStateModel None => new BatteryStateModel(false, 101);

        public BatteryStateModel(bool isCharging, int chargeLevel)
        {
            IsCharging = isCharging;
            ChargeLevel = chargeLevel;
        }

        /// <summary>
        /// Determines whether the specified <see cref="BatteryStateModel"/> is equal to the current <see cref="BatteryStateModel"/>
        /// </summary>
        /// <param name="other">The <see cref="BatteryStateModel"/> to compare with the current <see cref="BatteryStateModel"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="BatteryStateModel"/> is equal to the current
        /// <see cref="BatteryStateModel"/>; otherwise, <c>false</c>.</returns>
        public bool Equals(BatteryStateModel other)
        {
            if (other is null)
            {
                return false;
            }

            // Value equality on both fields. For example, (true, 50) equals (true, 50) but not
            // (false, 50).
            return IsCharging == other.IsCharging && ChargeLevel == other.ChargeLevel;
        }

        /// <summary>
        /// Operator == of the class <see cref="BatteryStateModel"/>.
        /// </summary>
        /// <param name="x">The first <see cref="BatteryStateModel"/> to compare.</param>
        /// <param name="y">The second <see cref="BatteryStateModel"/> to compare.</param>
        /// <returns><c>true</c>, if x equals y, otherwise <c>false</c></returns>
        public static bool operator ==(BatteryStateModel x, BatteryStateModel y)
        {
            // The null cases are handled first so x.Equals is never called on null. Two nulls
            // count as equal.
            if (x is null && y is null)
                return true;

            if (x is null && y is not null)
                return false;
         
            if (x is not null && y is null)
                return false;
         
            return x.Equals(y);
        }

        /// <summary>
        /// Operator != of the class <see cref="BatteryStateModel"/>.
        /// </summary>
        /// <param name="x">The first <see cref="BatteryStateModel"/> to compare.</param>
        /// <param name="y">The second <see cref="BatteryStateModel"/> to compare.</param>
        /// <returns><c>true</c>, if x not equals y, otherwise <c>false</c></returns>
        public static bool operator !=(BatteryStateModel x, BatteryStateModel y)
        {
            if (x is null && y is null)
                return false;

            if (x is null && y is not null)
                return true;

            if (x is not null && y is null)
                return true;

            // The non-null case falls back to ==, so both operators agree with Equals.
            return !(x == y);
        }
    }
}
