/*
 * Extends a label and value display item with a text for the value since the last maintenance. The
 * extra value appears in ToString, but equality compares only the label and value of the base.
 */
using System;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ValueInfoMaintenanceViewModel
        : ValueInfoViewModel, IEquatable<ValueInfoMaintenanceViewModel>
    {
        public ValueInfoMaintenanceViewModel(string label, string value, string sinceMaintenanceValue)
            : base(label, value)
        {
            Guard.NotNull(sinceMaintenanceValue, nameof(sinceMaintenanceValue));

            SinceLastMaintenanceValue = sinceMaintenanceValue;
        }

        /// <summary>
        /// A fixed localized caption, the same for every instance.
        /// </summary>
        public string SinceLastMaintenance =>
            Strings.ServiceAndMaintenanceOverviewControlInformationLastMaintenance;

        public string SinceLastMaintenanceValue { get; }

        /// <summary>
        /// For example, label "Runs", value "12" and since-value "3" give "Runs: 12 (3)".
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " (" + SinceLastMaintenanceValue + ")";
        }

        /// <summary>
        /// Delegates to the base comparison, so two items that differ only in
        /// SinceLastMaintenanceValue count as equal.
        /// </summary>
        public bool Equals(ValueInfoMaintenanceViewModel other)
        {
            return base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            return obj is ValueInfoMaintenanceViewModel other && Equals(other);
        }

        /// <summary>
        /// Mixes in the runtime type's hash, so this class hashes differently from a base item with
        /// the same label and value. Equal instances of the same type still share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ GetType().GetHashCode();
        }
    }
}
