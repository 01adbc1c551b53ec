/*
 * Describes the pattern MainError uses to name sub error codes that are not in its table. Text
 * holds the "XX" marker that is replaced with the code, and Priority is copied unchanged to every
 * generated SubError.
 */
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public class Placeholder
    {
        public Placeholder(string text, byte priority)
        {
            Guard.NotNull(text, nameof(text));

            Text = text;
            Priority = priority;
        }

        public string Text { get; }

        public byte Priority { get; }

        public override string ToString()
        {
            return string.Format("Text: {0}, Priority: {1}", Text, Priority);
        }
    }
}
