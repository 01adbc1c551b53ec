/*
 * Holds the result of parsing a gate information code: its DopNumber, the menu values snapshot and
 * any exceptions collected while mapping, so callers get partial values together with the
 * failures.
 */
using System;
using System.Collections.Generic;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode
{
    public class GateInformation
    {
        public GateInformation(
            DopNumber dopNumber,
            IMenuValuesSnapshot values,
            IEnumerable<Exception> exceptions)
        {
            DopNumber = dopNumber;
            Values = values;
            Exceptions = exceptions;
        }

        /// <summary>
        /// Used for a result without errors; Exceptions is then an empty array, not null.
        /// </summary>
        public GateInformation(DopNumber dopNumber, IMenuValuesSnapshot values)
            : this(dopNumber, values, Array.Empty<Exception>())
        {
        }

        public DopNumber DopNumber { get; }

        public IMenuValuesSnapshot Values { get; }

        public IEnumerable<Exception> Exceptions { get; }

        /// <summary>
        /// Deconstruction yields only the number and the values, so Exceptions must be read through
        /// its property.
        /// </summary>
        public void Deconstruct(out DopNumber dopNumber, out IMenuValuesSnapshot values)
        {
            dopNumber = DopNumber;
            values = Values;
        }
    }
}
