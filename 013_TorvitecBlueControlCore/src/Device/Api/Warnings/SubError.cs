/*
 * Describes one sub error code with its display text, hint and priority. MainError keys its table
 * by Value and returns these from TryGetSubError, where codes built from a Placeholder get an
 * empty hint.
 */
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public class SubError
    {
        public SubError(byte value, string text, string hint, byte priority)
        {
            Guard.NotNull(text, nameof(text));
            Guard.NotNull(hint, nameof(hint));

            Value = value;
            Text = text;
            Hint = hint;
            Priority = priority;
        }

        /// <summary>
        /// If Value changes after the sub error was added to a MainError, the entry stays filed
        /// under the old key.
        /// </summary>
        public byte Value { get; set; }

        public string Text { get; set; }

        public string Hint { get; set; }

        public byte Priority { get; set; }

        public override string ToString()
        {
            return string.Format("Value: {0}, Text: {1}, Hint: {2}, Priority: {3}", Value, Text, Hint, Priority);
        }
    }
}
