/*
 * Wraps the library engine enum as a typed engine value with value equality, an implicit
 * conversion back to the enum and parsing from the enum name. The library type is written fully
 * qualified throughout, because inside this namespace the bare name Engine means this struct.
 */
using static SAL.BlueConnect.API.Devices.EngineType;
using System;

namespace Torvitec.BlueControl.Core.Device
{
    public readonly struct Engine : IEquatable<Engine>
    {
        public Engine(SAL.BlueConnect.API.Devices.EngineType.Engine engine)
        {
            Value = engine;
        }

        public SAL.BlueConnect.API.Devices.EngineType.Engine Value { get; }

        public static implicit operator SAL.BlueConnect.API.Devices.EngineType.Engine(Engine engine)
        {
            return engine.Value;
        }

        public bool Equals(Engine other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object? obj)
        {
            return obj is Engine engine && Equals(engine);
        }

        public override int GetHashCode()
        {
            // The enum's integer value serves as the hash, which agrees with Equals comparing the
            // enum values.
            return (int)Value;
        }

        public static bool operator ==(Engine left, Engine right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Engine left, Engine right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return Value.ToString();
        }


        /// <summary>
        /// Parsing is case-sensitive and accepts the names ToString produces, so
        /// FromString(e.ToString()) returns an equal Engine for a named value. Text that cannot be
        /// parsed throws ArgumentException.
        /// </summary>
        public static Engine FromString(string engine)
        {
            var successfullyParsed = Enum.TryParse(engine, out SAL.BlueConnect.API.Devices.EngineType.Engine value);
            if (!successfullyParsed)
            {
                throw new ArgumentException($"Unable to parse the engine \"{engine}\".");
            }

            return new Engine(value);
        }
    }
}
