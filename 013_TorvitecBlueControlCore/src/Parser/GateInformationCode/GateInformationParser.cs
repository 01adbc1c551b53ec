/*
 * Turns a code string into gate information. It tokenizes the string, then runs each registered
 * mapping in list order over the token values, and each mapping receives the snapshot returned by
 * the previous one. A mapping that throws is skipped and its exception is collected, so one
 * failing mapping does not stop the rest. With no mappings added, the result is an empty snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping;
using Torvitec.BlueControl.Core.Parser.GateInformationCode.Tokenization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode
{
    public class GateInformationParser : IGateInformationParser
    {
        /// <summary>
        /// List order is execution order, so a later mapping sees the snapshot an earlier one
        /// produced and can replace it.
        /// </summary>
        public IList<IGateInformationMapping> Mappings { get; } = new List<IGateInformationMapping>();
        
        private readonly IGateInformationTokenizer _tokenizer;


        public GateInformationParser(IGateInformationTokenizer tokenizer)
        {
            Guard.NotNull(tokenizer, nameof(tokenizer));

            _tokenizer = tokenizer;
        }

        public IMenuValuesSnapshot ParseMenuValues(string parsedText)
        {
            return ParseMenuValues(parsedText, out _);
        }

        public DopNumber ParseDopNumber(string parsedText)
        {
            return _tokenizer.Tokenize(parsedText).DopNumber;
        }

        public GateInformation Parse(string code)
        {
            // Parse tokenizes the code twice, once for the values and once for the DopNumber; a
            // tokenizer exception is not caught here and propagates to the caller.
            var values = ParseMenuValues(code, out var exceptions);
            return new GateInformation(ParseDopNumber(code), values, exceptions);
        }
        
        private IMenuValuesSnapshot ParseMenuValues(string parsedText, out IList<Exception> exceptions)
        {
            var tokenizedmappedText = _tokenizer.Tokenize(parsedText).Values.ToArray();

            IMenuValuesSnapshot parsedMenuValuesByDpi35x = new MenuValuesSnapshot();

            exceptions = new List<Exception>();
            
            foreach (var mapping in Mappings)
            {
                try
                {
                    // If this call throws, the snapshot from the previous mapping stays in place
                    // for the next one.
                    parsedMenuValuesByDpi35x = mapping.Map(tokenizedmappedText, parsedMenuValuesByDpi35x);
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            return parsedMenuValuesByDpi35x;
        }
    }
}
