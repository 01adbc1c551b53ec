using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes
{
    /// <summary>
    /// Gives each known token one bit by its position, so a set of known tokens maps to a number
    /// and back. Unknown tokens have no bit and are left out.
    /// </summary>
    public class IdentifiableTokenCollection
    {
        private readonly IReadOnlyList<Token> _tokens;

        public IdentifiableTokenCollection(IEnumerable<Token> knownTokens)
        {
            Guard.NotNull(knownTokens, nameof(knownTokens));
            _tokens = knownTokens.Distinct().ToList();
            Guard.That<ArgumentException>(_tokens.Count <= 32, "At most 32 tokens fit into an identifier", nameof(knownTokens));
            MaxIdentifier = _tokens.Count == 32 ? uint.MaxValue : (1u << _tokens.Count) - 1;
        }

        /// <summary>
        /// The identifier with every known token set.
        /// </summary>
        public uint MaxIdentifier { get; }

        public uint GetIdentifier(IEnumerable<Token> tokens)
        {
            Guard.NotNull(tokens, nameof(tokens));
            uint identifier = 0;
            foreach (var token in tokens)
            {
                var position = IndexOf(token);
                if (position >= 0)
                {
                    identifier |= 1u << position;
                }
            }

            return identifier;
        }

        public TokenCollection GetTokens(uint identifier)
        {
            return new TokenCollection(_tokens.Where((token, position) => (identifier & (1u << position)) != 0));
        }

        private int IndexOf(Token token)
        {
            for (var i = 0; i < _tokens.Count; i++)
            {
                if (_tokens[i].Equals(token)) return i;
            }

            return -1;
        }
    }
}
