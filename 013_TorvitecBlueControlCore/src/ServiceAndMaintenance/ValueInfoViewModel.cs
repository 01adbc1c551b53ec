/*
 * Describes a display item made of a label and a value, both non-null and unchangeable after
 * construction. Equality and hashing use the two strings, so equal items can be matched in
 * collections.
 */
using System;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ValueInfoViewModel : BaseItemViewModel, IEquatable<ValueInfoViewModel>
    {
        public ValueInfoViewModel(string label, string value)
        {
            Guard.NotNull(label, nameof(label));
            Guard.NotNull(value, nameof(value));

            Label = label;
            Value = value;
        }

        public string Label { get; }

        public string Value { get; }

        /// <summary>
        /// For example, label "Runs" and value "12" give "Runs: 12".
        /// </summary>
        public override string ToString()
        {
            return Label + ": " + Value;
        }

        public bool Equals(ValueInfoViewModel other)
        {
            // Compares the label and the value as ordinal strings. A null argument is never equal.
            return other != null && Label.Equals(other.Label) && Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            return obj is ValueInfoViewModel other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Equal items give equal hashes, because each part is hashed from the same strings.
            return Label.GetHashCode() ^ Value.GetHashCode();
        }
    }
}
