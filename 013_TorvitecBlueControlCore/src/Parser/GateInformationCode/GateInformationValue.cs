/*
 * One key/value pair of a gate-information code.
 */
using System;
using System.Globalization;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode
{
    public class GateInformationValue
    {
        public GateInformationValue(char key, string value)
        {
            Key = key;
            Value = value;
        }

        public char Key { get; }
        public string Value { get; }

        /// <summary>
        /// NumberStyles.None accepts only plain digits within short range, so "-5" or "40000" is
        /// not numeric; test this before NumericValue, which throws for non-numeric text.
        /// </summary>
        public bool IsNumericValue =>
            short.TryParse(Value, NumberStyles.None, CultureInfo.InvariantCulture, out _);

        public short NumericValue => Convert.ToInt16(Value, CultureInfo.InvariantCulture);

        public override string ToString() => $"{Key}={Value}";
    }
}
