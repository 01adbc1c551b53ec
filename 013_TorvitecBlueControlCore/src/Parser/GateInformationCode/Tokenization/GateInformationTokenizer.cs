/*
 * Splits a gate-information code on '$' into a DoP number and key/value tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Tokenization
{
    public class GateInformationTokenizer : IGateInformationTokenizer
    {
        public const char SeparationCharacter = '$';
        private const char TopSpeedDefaultValue = '0';

        public TokenizationResult Tokenize(string code)
        {
            var splittedValues = code.Split(SeparationCharacter);
            if (splittedValues.IsEmpty())
            {
                return new TokenizationResult(Array.Empty<GateInformationValue>(), DopNumber.Empty);
            }
            // The first segment is always taken as the DoP number, so it is never tokenized.
            var dopNumber = new DopNumber(splittedValues[0]).Normalized();
            // A bare "T" segment would be dropped by the length filter; rewriting it to "T0" keeps
            // it as a top-speed value of 0.
            if (Array.Exists(splittedValues, element => element == 'T'.ToString()))
            {
                splittedValues = splittedValues
                    .Select(s => s.Replace('T'.ToString(),
                        "T" + TopSpeedDefaultValue))
                    .ToArray();
            }
            return new TokenizationResult(Tokenize(splittedValues.Skip(1)), dopNumber);
        }

        /// <summary>
        /// Lazily yields values; segments shorter than two characters are skipped, the first
        /// character is the key and the rest the value, e.g. "BND" gives B=ND.
        /// </summary>
        private IEnumerable<GateInformationValue> Tokenize(IEnumerable<string> tokens)
        {
            foreach (var value in tokens.Where(v => v.Length >= 2))
            {
                var key = value[0];
                var parameter = value.Substring(1);
                yield return new GateInformationValue(key, parameter);
            }
        }
    }
}
