// Stands in for MvvmCross (core): the Color plugin's hex parser (MvvmCross.Plugin.Color) and the
// MvvmCross.UI namespace, which the apps import without calling anything in it.
using System;
using System.Drawing;
using System.Globalization;

namespace MvvmCross.Plugin.Color
{
    public static class MvxHexParser
    {
        /// <summary>"AARRGGBB" or "RRGGBB" (opaque), with or without a leading '#'.</summary>
        public static System.Drawing.Color ColorFromHexString(string hexString)
        {
            var hex = hexString.TrimStart('#');
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return hex.Length switch
            {
                8 => System.Drawing.Color.FromArgb(unchecked((int)value)),
                6 => System.Drawing.Color.FromArgb(unchecked((int)(0xFF000000 | value))),
                _ => throw new FormatException($"Not a color: {hexString}")
            };
        }
    }
}

namespace MvvmCross.UI { internal static class NamespaceMarker { } }
