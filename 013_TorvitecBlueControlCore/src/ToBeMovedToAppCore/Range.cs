using System;

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore
{
    /// <summary>
    /// A closed interval from <see cref="Minimum"/> to <see cref="Maximum"/>, both included.
    /// </summary>
    public sealed class Range<T> where T : IComparable<T>
    {
        public Range(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; }

        public T Maximum { get; }

        public bool Contains(T value) => value.CompareTo(Minimum) >= 0 && value.CompareTo(Maximum) <= 0;

        public override string ToString() => $"[{Minimum}, {Maximum}]";
    }
}
