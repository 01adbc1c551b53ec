using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes
{
    /// <summary>
    /// The tokens of one mock code, in the order they were given.
    /// </summary>
    public class TokenCollection : IReadOnlyCollection<Token>
    {
        private readonly IReadOnlyList<Token> _tokens;

        public TokenCollection(IEnumerable<Token> tokens)
        {
            _tokens = tokens.ToList();
        }

        public int Count => _tokens.Count;

        public IEnumerator<Token> GetEnumerator() => _tokens.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(":", _tokens);
    }
}
