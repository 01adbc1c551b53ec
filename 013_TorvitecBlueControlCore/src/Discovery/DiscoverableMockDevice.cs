/*
 * Describes a simulated device by its token code and an optional title; without a title, Title and
 * ToString fall back to the token code, while title "Lab" and code "X1" print "Lab (X1)".
 */
using Torvitec.App.Core.Models;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Discovery
{
    public class DiscoverableMockDevice: ITitled
    {
        public string TokenCode { get; }

        public DiscoverableMockDevice(string tokenCode, string title = null)
        {
            Guard.NotNull(tokenCode, nameof(tokenCode));
            TokenCode = tokenCode;
            _title = title;
        }

        private readonly string _title;

        public string Title => _title ?? TokenCode;

        public override string ToString() => _title == null ? TokenCode : $"{_title} ({TokenCode})";
    }
}
