/*
 * Allows only sectional and one-piece gates; each read builds a new list.
 */
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Models
{
    public class SilentDrive2GateTypes : OperatorGateType
    {
        public override List<GateType> GrantedGateTypes => new List<GateType> { GateType.Sectional, GateType.OnePiece };
    }
}
