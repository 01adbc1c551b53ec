using System;

namespace Torvitec.App.Core.BlueConnect.Api
{
    /// <summary>
    /// The state a gate reports in its advertisement: movement, opening progress in percent and
    /// whether its light is on; the default is a gate that reports nothing (<see cref="None"/>).
    /// </summary>
    public readonly struct GateState : IEquatable<GateState>
    {
        public static GateState None { get; } = new GateState(OpeningState.None, 0, false);

        public GateState(OpeningState openingState, int openingProgress, bool lightOn)
        {
            OpeningState = openingState;
            OpeningProgress = openingProgress;
            LightOn = lightOn;
        }

        public OpeningState OpeningState { get; }

        public int OpeningProgress { get; }

        public bool LightOn { get; }

        /// <summary>
        /// How far the gate is closed, in percent.
        /// </summary>
        public int GateClosingProgress => 100 - OpeningProgress;

        public bool Equals(GateState other) => OpeningState == other.OpeningState && OpeningProgress == other.OpeningProgress && LightOn == other.LightOn;

        public override bool Equals(object obj) => obj is GateState other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(OpeningState, OpeningProgress, LightOn);

        public static bool operator ==(GateState x, GateState y) => x.Equals(y);

        public static bool operator !=(GateState x, GateState y) => !(x == y);
    }
}
