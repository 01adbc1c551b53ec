/*
 * Value type pairing two door cycle counters, one since initial commissioning and one since the
 * last maintenance, with equality over both fields.
 */
using System;

namespace Torvitec.BlueControl.Core.Device.Api.Data
{
    public struct DoorOperatingCyclesInformation : IEquatable<DoorOperatingCyclesInformation>
    {
        public DoorOperatingCyclesInformation(uint sinceInitialCommissioning, uint sinceLastMaintenance)
        {
            SinceInitialCommissioning = sinceInitialCommissioning;
            SinceLastMaintenance = sinceLastMaintenance;
        }

        public uint SinceInitialCommissioning { get; }
        public uint SinceLastMaintenance { get; }

        public override bool Equals(object obj)
        {
            return obj is DoorOperatingCyclesInformation other && Equals(other);
        }

        public bool Equals(DoorOperatingCyclesInformation other)
        {
            return SinceInitialCommissioning == other.SinceInitialCommissioning && SinceLastMaintenance == other.SinceLastMaintenance;
        }

        public override int GetHashCode()
        {
            // Unchecked lets counts above int.MaxValue wrap when cast and lets the multiplication
            // wrap instead of throwing in a checked build; for counts 1 and 2 the hash is 397 ^ 2
            // = 399.
            unchecked
            {
                return ((int)SinceInitialCommissioning * 397) ^ (int)SinceLastMaintenance;
            }
        }

        public override string ToString()
        {
            // Formats as commissioning count, a slash, then maintenance count, for example
            // 1200/35.
            return $"{SinceInitialCommissioning}/{SinceLastMaintenance}";
        }

        public static bool operator ==(DoorOperatingCyclesInformation left, DoorOperatingCyclesInformation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DoorOperatingCyclesInformation left, DoorOperatingCyclesInformation right)
        {
            return !left.Equals(right);
        }
    }
}
