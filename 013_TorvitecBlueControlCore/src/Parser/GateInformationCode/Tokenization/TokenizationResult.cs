/*
 * Pairs the parsed gate-information values with the DoP number from the code's first segment.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.DoP;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Tokenization
{
    public class TokenizationResult
    {
        public TokenizationResult(IEnumerable<GateInformationValue> values, DopNumber dopNumber)
        {
            Values = values;
            DopNumber = dopNumber;
        }

        /// <summary>
        /// May be a lazy sequence that re-runs on every enumeration.
        /// </summary>
        public IEnumerable<GateInformationValue> Values { get; }
        public DopNumber DopNumber { get; }
    }
}
