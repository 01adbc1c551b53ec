using System;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Timing
{
    public struct TimestampComponent : IEquatable<TimestampComponent>
    {
        /// <summary>
        ///     Initializes a component with two sub components and a unit.
        /// </summary>
        /// <param name="unit">The unit that these sub components belong to..</param>
        /// <remarks>
        ///     Depending on the unit, <paramref name="part1" /> and <paramref name="part2" /> may be encoded into a
        ///     single <see cref="short" /> value using <see cref="EncodeForTransmission(int,int)" />.
        /// </remarks>
        /// <param name="part1">The first part of the encoded timestamp.</param>
        /// <param name="part2">The second part of the encoded timestamp.</param>
        /// <returns>A new <see cref="TimestampComponent" /> instance.</returns>
        public static TimestampComponent WithParts(TimestampUnit unit, int part1, int part2)
        {
            var value = EncodeForTransmission(part1, part2);
            return new TimestampComponent(unit, value);
        }

        /// <summary>
        /// The unit of the data.
        /// </summary>
        public TimestampUnit Unit { get; }

        /// <summary>
        /// The specified data.
        /// </summary>
        public short Value { get; }

        /// <summary>
        /// Initializes the struct.
        /// </summary>
        /// <param name="unit">The unit of the data.</param>
        /// <param name="value">The specified data.</param>
        public TimestampComponent(TimestampUnit unit, short value)
        {
            Unit = unit;
            Value = value;
        }

        public static implicit operator short(TimestampComponent component)
        {
            return component.Value;
        }

        /// <summary>
        ///     Encodes two numbers that each may at most contain two digits to one number.
        /// </summary>
        /// <remarks>
        ///     Encodes values in the format
        ///     <code>part1 * 100 + part2</code>
        ///     . Should only be used internally.
        /// </remarks>
        /// <param name="part1">The first value.</param>
        /// <param name="part2">The second value.</param>
        /// <returns>The encoded timestamp.</returns>
        public static short EncodeForTransmission(int part1, int part2)
        {
            // No range check is done, so the result can overflow short; two-digit parts keep it at
            // most 9999.
            return (short)(part1 * 100 + part2);
        }


        /// <summary>
        ///     Decodes an encoded component to its original parts.
        /// </summary>
        /// <returns>
        ///     The sub parts of the <see cref="TimestampComponent" /> as (part1, part2).
        /// </returns>
        public (short Part1, short Part2) DecodeFromTransmission()
        {
            var part1 = (short)(Value / 100);
            // 1405 decodes to (14, 5); negative values give negative parts.
            var part2 = (short)(Value % 100);

            return (part1, part2);
        }

        /// <summary>
        ///     Returns an <see cref="short" /> converted value of the current component.
        /// </summary>
        /// <returns>The stored and encoded value.</returns>
        /// <seealso cref="EncodeForTransmission(int,int)" />
        public short ToInt16()
        {
            return this;
        }

        /// <inheritdoc />
        public bool Equals(TimestampComponent other)
        {
            return Unit == other.Unit && Value == other.Value;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is TimestampComponent other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // The multiplier mixes the unit into the hash so equal values of different units
                // rarely collide.
                return ((int)Unit * 397) ^ Value.GetHashCode();
            }
        }

        /// <inheritdoc />
        public static bool operator ==(TimestampComponent left, TimestampComponent right)
        {
            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(TimestampComponent left, TimestampComponent right)
        {
            return !(left == right);
        }
    }
}
