/*
 * Holds one main error code with its text and a table of sub errors keyed by their byte value, and
 * resolves a sub error code to a SubError. Lookup tries the table first. When no entry matches and
 * a Placeholder is set, it builds a SubError on the spot from the placeholder text and priority.
 */
using Torvitec.Core;
using Torvitec.Core.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public class MainError
    {
        private const string PlaceholderInText = "XX";
        /// <summary>
        /// Keyed by SubError.Value as read when the entry is added, so a later change to a sub
        /// error's Value does not move its entry.
        /// </summary>
        private readonly Dictionary<byte, SubError> _subErrors = new Dictionary<byte, SubError>();

        public MainError(byte value, string text, IEnumerable<SubError>? subErrors = null)
        {
            Guard.NotNull(text, nameof(text));

            Value = value;
            Text = text;

            // Supplied sub errors go through AddSubError, so duplicates follow the same rule where
            // the last one wins.
            subErrors?.Each(AddSubError);
        }

        /// <summary>
        /// Returns a fresh list on every read, so adding to it does not change the table; use
        /// AddSubError instead.
        /// </summary>
        public IList<SubError> SubErrors => _subErrors.Values.ToList();

        public byte Value { get; set; }

        public string Text { get; set; }

        public void AddSubError(SubError subError)
        {
            // Assigning through the indexer replaces an existing entry with the same value instead
            // of throwing.
            _subErrors[subError.Value] = subError;
        }

        public Placeholder? Placeholder { get; set; }

        /// <summary>
        /// Returns false, with subError left null, only when the table has no entry and Placeholder
        /// is null. Sub errors built from the placeholder are not stored, so each call creates a
        /// new instance.
        /// </summary>
        public bool TryGetSubError(byte value, out SubError subError)
        {
            if (_subErrors.TryGetValue(value, out subError))
            {
                return true;
            }

            if (Placeholder != null)
            {
                subError = SubErrorFromPlaceholder(value, Placeholder);
                return true;
            }

            return false;
        }

        private static SubError SubErrorFromPlaceholder(byte value, Placeholder placeholder)
        {
            // text placeholder
            var fmt = placeholder.Text;
            // "D2" pads to at least two digits, and every "XX" in the text is replaced. With text
            // "Error XX", value 7 gives "Error 07" and value 123 gives "Error 123".
            var i = value.ToString("D2", CultureInfo.InvariantCulture);
            var name = fmt.Replace(PlaceholderInText, i);

            return new SubError(value, name, string.Empty, placeholder.Priority);
        }
    }
}
