/*
 * Control request carrying a single menu index. Equality, hashing and ordering all delegate to
 * that index, so two requests for the same index are treated as equal in both sets and sorts.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
    public class TransmissionRequest : IControlRequest, IComparable, IEquatable<TransmissionRequest>, IComparable<TransmissionRequest>
    {
        public TransmissionRequest(MenuIndex index)
        {
            Index = index;
        }

        public MenuIndex Index { get; }

        public override string ToString()
        {
            return string.Format("TransmissionRequest [{0}]", Index);
        }

        public override bool Equals(object obj)
        {
            return (obj is TransmissionRequest other) &&
                   Equals(other);
        }

        public override int GetHashCode()
        {
            return Index.GetHashCode();
        }

        public bool Equals(TransmissionRequest other)
        {
            if (other == null)
            {
                return false;
            }

            return Index.Equals(other.Index);
        }

        public int CompareTo(object obj)
        {
            var other = obj as TransmissionRequest;
            if (other == null)
            {
                // Null, or an object of another type, compares as 0 here, whereas passing null to
                // the typed CompareTo throws on reading its Index.
                return 0;
            }

            return CompareTo(other);
        }

        public int CompareTo(TransmissionRequest other)
        {
            return Index.CompareTo(other.Index);
        }
    }
}
