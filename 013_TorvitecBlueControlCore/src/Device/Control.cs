/*
 * Wraps the library Product enum as a typed control value with value equality, an implicit
 * conversion back to Product and parsing from the enum name. DeviceIdentifier pairs it with an
 * Engine.
 */
using SAL.BlueConnect.API.Devices.Info;
using System;

namespace Torvitec.BlueControl.Core.Device
{
    public readonly struct Control : IEquatable<Control>
    {
        public Control(Product control)
        {
            Value = control;
        }

        public Product Value { get; }

        /// <summary>
        /// Lets a Control be passed wherever a Product is expected, without reading Value.
        /// </summary>
        public static implicit operator Product(Control control)
        {
            return control.Value;
        }

        public bool Equals(Control other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object? obj)
        {
            return obj is Control control && Equals(control);
        }

        public override int GetHashCode()
        {
            // The enum's integer value serves as the hash, which agrees with Equals comparing the
            // enum values.
            return (int)Value;
        }

        public static bool operator ==(Control left, Control right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Control left, Control right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so "ST_560", the text ToString produces,
        /// round-trips, while "st_560" throws ArgumentException. Numeric text is also accepted by
        /// Enum.TryParse.
        /// </summary>
        public static Control FromString(string control)
        {
            var successfullyParsed = Enum.TryParse(control, out Product value);
            if (!successfullyParsed)
            {
                throw new ArgumentException($"Unable to parse the control \"{control}\".");
            }

            return new Control(value);
        }
    }
}
