/*
 * Base for operator models that list the gate types each one allows, plus a shared mapping from
 * raw integer codes to GateType.
 */
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Models
{
    public abstract class OperatorGateType
    {
        public abstract List<GateType> GrantedGateTypes { get; }
        public static GateType ResovleGateType(int rawGateType)
        {
            switch(rawGateType)
            {
                case 0:
                    return GateType.Sectional;
                case 1:
                    return GateType.SideSectional;
                case 2:
                    return GateType.Wing;
                case 3:
                    return GateType.OnePiece;
                // Codes outside 0–3 fall back to Sectional, the same value as
                // DefaultGateTypeValue.
                default:
                    return GateType.Sectional;
            }
        }

        public static GateType DefaultGateTypeValue
        {
            get { return GateType.Sectional; }
        }
    }
}
