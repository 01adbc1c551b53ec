/*
 * Splits a code at the separator into Token values and drops empty and whitespace-only parts.
 */
using System;
using System.Linq;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes
{
    /// <summary>
    /// Splits a mock code such as "mock:wa500fu:bestcase" into its tokens.
    /// </summary>
    public class MockCodeTokenizer
    {
        public const char Separator = ':';

        public TokenCollection Tokenize(string code)
        {
            Guard.NotNull(code, nameof(code));
            // For "Mock::WA500FU: ", the empty part between the colons and the blank last part are
            // dropped, which leaves mock and wa500fu once Token trims and lowercases them.
            return new TokenCollection(code.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries)
                                           .Where(part => !string.IsNullOrWhiteSpace(part))
                                           .Select(part => new Token(part)));
        }
    }
}
