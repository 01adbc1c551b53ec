/*
 * Resolves the menu gate type for WA500 and WA500FU engines from the last 'B', 'G' and 'R' values
 * of a gate-information code. The 'B' text and numeric 'G' are checked against a fixed table in
 * ResolveBeschlagsartFrom, which the 560 top-speed mapping also calls. Missing keys throw;
 * non-numeric values, a series other than 40, 50 or 60, or a pair absent from the table leave the
 * snapshot unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping
{
    public class DoorcontrolWA500Mapping : IGateInformationMapping
    {
        public const short Baureihe40 = 40;
        public const short Baureihe50 = 50;
        public const short Baureihe60 = 60;

        public IMenuValuesSnapshot Map(IEnumerable<GateInformationValue> input, IMenuValuesSnapshot snapshot)
        {
            Guard.NotNull(snapshot, nameof(snapshot));
            var parsed = Guard.ItemsNotNull(input, nameof(input)).ToArray();
            var beschlagsart = parsed.LastOrDefault(v => v.Key == 'B');
            var beschlagsgroesse = parsed.LastOrDefault(v => v.Key == 'G');
            var baureihe = parsed.LastOrDefault(v => v.Key == 'R');
            if (beschlagsart is null ||
                beschlagsgroesse is null ||
                baureihe is null)
            {
                throw new KeyNotFoundException("Beschlagsart, Beschlagsgroesse or Baureihe cannot be found");
            }
            // A non-numeric series or 'G' is not an error; the snapshot comes back unchanged.
            if (!baureihe.IsNumericValue ||
                !beschlagsgroesse.IsNumericValue)
            {
                return snapshot;
            }
            // Only series 40, 50 and 60 are handled; any other number returns the snapshot
            // untouched.
            if (baureihe.NumericValue != Baureihe40 &&
                baureihe.NumericValue != Baureihe50 &&
                baureihe.NumericValue != Baureihe60)
            {
                return snapshot;
            }
            int menuParameter;
            try
            {
                menuParameter = ResolveBeschlagsartFrom(beschlagsart.Value, beschlagsgroesse.NumericValue);
            }
            catch (FormatException)
            {
                return snapshot;
            }
            // The resolved number, at most 11, is cast to short for the GateType menu value.
            return snapshot.WithChange(new MenuValue(MenuIndex.GateType, (short)menuParameter));
        }

        /// <summary>
        /// Returns the 'G' number itself when the 'B' text is allowed for that number, except that
        /// L and LD map 1 to 10 and 2 to 11; everything else throws FormatException, which both
        /// mapping classes catch. Example: ("VA", 6) gives 6, ("VA", 7) throws, ("LD", 2) gives 11.
        /// </summary>
        internal static int ResolveBeschlagsartFrom(string beschlagsart, short beschlagsgroesse)
        {
            // The exception is created up front so every failing path throws the same message
            // naming both inputs.
            var exception = new FormatException($"Invalid input: Beschlagsart={beschlagsart}, Beschlagsgroesse={beschlagsgroesse}");
            switch (beschlagsgroesse)
            {
                case 1:
                    if (Is(beschlagsart, "L", "LD"))
                    {
                        return 10;
                    }
                    if (Is(beschlagsart, "N", "NA", "NS", "NK", "ND", "GD", "GK", "GS", "NH"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 2:
                    if (Is(beschlagsart, "L", "LD"))
                    {
                        return 11;
                    }
                    if (Is(beschlagsart, "N", "NA", "NS", "NK", "ND", "GD", "GK", "GS", "NH"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 3:
                    if (Is(beschlagsart, "N", "ND", "NH"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 6:
                    if (Is(beschlagsart, "ND", "V", "VA", "VU", "VS", "WG", "WS"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 7:
                    if (Is(beschlagsart, "ND", "V", "VU", "VS", "WG", "WS"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 4:
                    if (Is(beschlagsart, "H", "HA", "HG", "HK", "HS", "HU", "HD", "RD", "RG", "RK", "RS"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 5:
                    if (Is(beschlagsart, "H", "HA", "HG", "HU", "HD", "RD", "RG"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 8:
                    if (Is(beschlagsart, "H", "HD", "HU"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
                case 9:
                    if (Is(beschlagsart, "V", "VU", "VS", "WS"))
                    {
                        return beschlagsgroesse;
                    }
                    break;
            }
            // Reached for sizes 0 and above 9 as well as for B texts not allowed for the given
            // size.
            throw exception;
        }

        /// <summary>
        /// Array.IndexOf uses default equality, so strings compare ordinally and case-sensitively:
        /// "nd" matches nothing.
        /// </summary>
        private static bool Is<T>(T value, params T[] values) => Array.IndexOf(values, value) != -1;
    }
}
