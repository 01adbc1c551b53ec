/*
 * Turns gate types and gate representations into icon resource names. Closed-state names use the
 * gate type, and partly open states combine an opening fraction with the lower-cased gate type
 * name. A fully open gate has a single icon shared by every type.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.BlueConnect.Api;

namespace Torvitec.BleApp.Core.Models
{
    public class GateIconMapping
    {
        public string IconForGateType(GateType gateType)
        {
            switch(gateType)
            {
                case GateType.Sectional:
                    return "ic_gate_state_close_sectional";
                case GateType.SideSectional:
                    return "ic_gate_state_close_sidesectional";
                case GateType.Wing:
                    return "ic_gate_state_close_wing";
                case GateType.OnePiece:
                    return "ic_gate_state_close_onepiece";
                // Unrecognized types fall back to the sectional icon.
                default:
                    return "ic_gate_state_close_sectional";
            }
        }

        public string IconForGateRepresentation(GateRepresentation gateRepresentation)
        {
            string iconIdentifier;

            switch(gateRepresentation.GateIcon)
            {
                case GateIconCategory.Close:
                    // For GateType.Wing this yields ic_gate_state_close_wing, matching
                    // IconForGateType; invariant lowering keeps the names independent of the
                    // current culture.
                    iconIdentifier = $"ic_gate_state_close_{gateRepresentation.Gate.ToString().ToLower(CultureInfo.InvariantCulture)}";
                    break;
                case GateIconCategory.Full:
                    iconIdentifier = "ic_gate_state_open";
                    break;
                case GateIconCategory.Half:
                    // Example: a side-sectional gate at Half gives
                    // ic_gate_state_2of4_sidesectional.
                    iconIdentifier = $"ic_gate_state_2of4_{gateRepresentation.Gate.ToString().ToLower(CultureInfo.InvariantCulture)}";
                    break;
                case GateIconCategory.OneQuarter:
                    iconIdentifier = $"ic_gate_state_1of4_{gateRepresentation.Gate.ToString().ToLower(CultureInfo.InvariantCulture)}";
                    break;
                case GateIconCategory.ThreeQuarter:
                    iconIdentifier = $"ic_gate_state_3of4_{gateRepresentation.Gate.ToString().ToLower(CultureInfo.InvariantCulture)}";
                    break;
                // Unknown categories use the same open icon as Full.
                default:
                    iconIdentifier = "ic_gate_state_open";
                    break;

            }

            return iconIdentifier;
        }
    }
}
