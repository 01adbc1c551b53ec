/*
 * Resolves the menu gate type for a 560 control with a WA500FU engine from the last 'B', 'G', 'R'
 * and optional 'T' values of a gate-information code. It takes the base number from
 * DoorcontrolWA500Mapping.ResolveBeschlagsartFrom, then shifts it depending on whether top speed
 * is active. Unsupported or non-numeric input leaves the snapshot unchanged; only a missing 'B',
 * 'G' or 'R' throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping
{
    public class Doorcontrol560WA500FUWithTopspeedMapping : IGateInformationMapping
    {
        public IMenuValuesSnapshot Map(IEnumerable<GateInformationValue> input, IMenuValuesSnapshot snapshot)
        {
            Guard.NotNull(snapshot, nameof(snapshot));
            // Later duplicates win, because LastOrDefault picks the final match for each key.
            var parsed = Guard.ItemsNotNull(input, nameof(input)).ToArray();
            var beschlagsart = parsed.LastOrDefault(v => v.Key == 'B');
            var beschlagsgroesse = parsed.LastOrDefault(v => v.Key == 'G');
            var baureihe = parsed.LastOrDefault(v => v.Key == 'R');
            var topspeed = parsed.LastOrDefault(v => v.Key == 'T');
            if (beschlagsart is null ||
                beschlagsgroesse is null ||
                baureihe is null)
            {
                throw new KeyNotFoundException("Beschlagsart, Beschlagsgroesse or Baureihe cannot be found");
            }
            // Unlike DoorcontrolWA500Mapping, any numeric series is accepted here; the series only
            // matters for the top-speed test.
            if (!baureihe.IsNumericValue ||
                !beschlagsgroesse.IsNumericValue)
            {
                return snapshot;
            }
            // Top speed needs series 60 plus a numeric 'T' equal to 1; a missing or non-numeric
            // 'T' means no top speed.
            var hasTopSpeed = baureihe.NumericValue == 60 && (topspeed?.IsNumericValue == true && topspeed.NumericValue == 1);

            int menuParameter;
            try
            {
                // A FormatException for an unsupported B/G pair is turned into an unchanged
                // snapshot.
                menuParameter = DoorcontrolWA500Mapping.ResolveBeschlagsartFrom(beschlagsart.Value, beschlagsgroesse.NumericValue);
                menuParameter = AdjustForTopSpeed(beschlagsart.Value, menuParameter, hasTopSpeed);
            }
            catch (FormatException)
            {
                return snapshot;
            }
            return snapshot.WithChange(new MenuValue(MenuIndex.GateType, (short)menuParameter));
        }

        /// <summary>
        /// With top speed the resolved number stays. Without it, the listed B/number pairs stay as
        /// they are, H/HD/HU with 8 becomes 17, L/LD adds 8 and every other pair adds 11. Example:
        /// B=L, G=2 resolves to 11 and becomes 19; B=H, G=4 resolves to 4 and, since only 8 is
        /// special for H, becomes 15.
        /// </summary>
        private int AdjustForTopSpeed(string beschlagsart, int menuParameter, bool hasTopSpeed)
        {
            if (hasTopSpeed)
            {
                return menuParameter;
            }
            switch (beschlagsart)
            {
                case "ND":
                    switch (menuParameter)
                    {
                        case 6:
                        case 7:
                            return menuParameter;
                    }
                    // A break leaves the switch and falls through to the shared +11 at the end.
                    break;
                case "NH":
                    if (menuParameter == 3)
                    {
                        return menuParameter;
                    }
                    break;
                case "V":
                    switch (menuParameter)
                    {
                        case 6:
                        case 7:
                        case 9:
                            return menuParameter;
                    }
                    break;
                case "VA":
                    if (menuParameter == 6)
                    {
                        return menuParameter;
                    }
                    break;
                case "VU":
                    switch (menuParameter)
                    {
                        case 6:
                        case 7:
                        case 9:
                            return menuParameter;
                    }
                    break;
                case "VS":
                    switch (menuParameter)
                    {
                        case 6:
                        case 7:
                        case 9:
                            return menuParameter;
                    }
                    break;
                case "WG":
                    switch (menuParameter)
                    {
                        case 6:
                        case 7:
                            return menuParameter;
                    }
                    break;
                case "WS":
                    switch (menuParameter)
                    {
                        case 6:
                        case 7:
                        case 9:
                            return menuParameter;
                    }
                    break;
                case "H":
                    if (menuParameter == 8)
                    {
                        return menuParameter + 9;
                    }
                    break;
                case "HD":
                    if (menuParameter == 8)
                    {
                        return menuParameter + 9;
                    }
                    break;
                case "HU":
                    if (menuParameter == 8)
                    {
                        return menuParameter + 9;
                    }
                    break;
                case "L":
                    return menuParameter + 8;
                case "LD":
                    return menuParameter + 8;
            }
            // Reached for any B text not listed above and for listed texts whose number did not
            // match, e.g. B=N, G=1 gives 12.
            return menuParameter + 11;
        }
    }
}
