/*
 * Allows all four gate types; each read returns a new list, so edits never carry over.
 */
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Models
{
    public class SupraMatic4GateTypes : OperatorGateType
    {
        public override List<GateType> GrantedGateTypes => new List<GateType> { GateType.Sectional, GateType.SideSectional, GateType.Wing, GateType.OnePiece };
    }
}
