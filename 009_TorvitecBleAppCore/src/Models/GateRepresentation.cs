/*
 * Reduces a gate's opening progress to one of five icon categories and pairs it with the gate
 * type. The category is computed once in the constructor, so assigning Gate later does not
 * recompute it. Equality compares only type and category, so readings that fall in the same band
 * count as equal.
 */
using System;
using SAL.BlueConnect.API.Devices.Info;
using Torvitec.App.Core.BlueConnect.Api;

namespace Torvitec.BleApp.Core.Models
{
    public class GateRepresentation : IEquatable<GateRepresentation>
    {
        public GateType Gate { get; set; }
        private GateIconCategory _gateIconCategory;
        public GateIconCategory GateIcon
        {
            get { return _gateIconCategory; }
        }

        public static GateRepresentation FromGateState(GateType gateType, GateState gateState)
        {
            return new GateRepresentation(gateType, gateState);
        }

        public GateRepresentation(GateType gateType, GateState gateState)
        {
            Gate = gateType;
            // Only OpeningProgress is read from the state; other state fields do not affect the
            // representation.
            _gateIconCategory = IconForGatePosition(Gate, gateState.OpeningProgress);
        }

        public bool Equals(GateRepresentation other)
        {
            if(other == null)
            {
                return false;
            }

            // Example: progress 10 and 25 both map to OneQuarter, so two sectional gates with
            // those readings are equal.
            bool sameIcon = GateIcon == other.GateIcon;
            bool sameGate = Gate == other.Gate;

            return sameIcon && sameGate;;
        }

        public static bool operator ==(GateRepresentation x, GateRepresentation y)
        {
            // The null checks come first so x.Equals is never called on a null reference; two
            // nulls are equal.
            if (x is null && y is null)
            {
                return true;
            }

            if(x is null && !(y is null))
            {
                return false;
            }

            if (!(x is null) && y is null)
            {
                return false;
            }

            return x.Equals(y);
        }

        public static bool operator !=(GateRepresentation x, GateRepresentation y)
        {
            if(x is null && y is null)
            {
                return false;
            }

            if (x is null && !(y is null))
            {
                return true;
            }

            if (!(x is null) && y is null)
            {
                return true;
            }

            // With both operands non-null, this defers to == and therefore to Equals.
            return !(x == y);
        }

        /// <summary>
        /// Bands: 0 Close, 1–33 OneQuarter, 34–66 Half, 67–99 ThreeQuarter, 100 Full. Values above
        /// 100 map to Half, and negative values reach the final Full.
        /// </summary>
        private GateIconCategory IconForGatePosition(GateType gateType, int position)
        {
            // The bands are disjoint, so the order of these checks does not change the result.
            if (position == 100)
            {
                return GateIconCategory.Full;
            }

            if (position >= 67 && position <= 99)
            {
                return GateIconCategory.ThreeQuarter;
            }

            if ((position >= 34 && position <= 66) || position > 100)
            {
                return GateIconCategory.Half;
            }

            if (position >= 1 && position <= 33)
            {
                return GateIconCategory.OneQuarter;
            }

            if (position == 0)
            {
                return GateIconCategory.Close;
            }

            return GateIconCategory.Full;
        }
    }
}
