/*
 * Immutable control request that names a target procedure number, a target menu index, a value, an
 * execution kind and the menu index it was called from. Equality and hashing use only the target
 * procedure number and the value. Ordering uses only the calling menu index. So two equal requests
 * can sort apart, and two requests that sort as equal need not be equal.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
    public class FollowingProcedureRequest : IControlRequest, IComparable, IEquatable<FollowingProcedureRequest>, IComparable<FollowingProcedureRequest>
    {
        public FollowingProcedureRequest(
            MenuIndex callingMenuIndex,
            MenuNumber targetProcedureNumber,
            MenuIndex targetMenuIndex,
            short value,
            ExecutionKind executionKind)
        {
            CallingMenuIndex = callingMenuIndex;
            TargetProcedureNumber = targetProcedureNumber;
            TargetMenuIndex = targetMenuIndex;
            Value = value;
            ExecutionKind = executionKind;
        }

        public MenuIndex CallingMenuIndex { get; }

        public MenuNumber TargetProcedureNumber { get; }

        public MenuIndex TargetMenuIndex { get; }

        public short Value { get; }

        public ExecutionKind ExecutionKind { get; }

        public override string ToString()
        {
            return string.Format("FollowingProcedureRequest [{0}, {1}], target menu index = {2}",
                TargetProcedureNumber, Value, TargetMenuIndex);
        }

        public bool Equals(FollowingProcedureRequest other)
        {
            if (other == null)
            {
                return false;
            }

            return TargetProcedureNumber.Equals(other.TargetProcedureNumber) &&
                   Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is FollowingProcedureRequest other) &&
                   Equals(other);
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal requests hash alike; for
            // example, a procedure hash of 5 and a value of 2 give (5 * 397) ^ 2 = 1987.
            return (TargetProcedureNumber.GetHashCode() * 397) ^ Value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            var other = obj as FollowingProcedureRequest;
            if (other == null)
            {
                // Null, or an object of another type, compares as 0, the same result as an equal
                // calling index.
                return 0;
            }

            return CompareTo(other);
        }

        public int CompareTo(FollowingProcedureRequest other)
        {
            return CallingMenuIndex.CompareTo(other.CallingMenuIndex);
        }
    }
}
