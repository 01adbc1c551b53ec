using System;

namespace Torvitec.BlueControl.Core.DeviceApi.Data.Exceptions
{
    /// <summary>
    /// Exception that occurs when a control version cannot be parsed.
    /// </summary>
    public class ControlVersionParseException : Exception
    {
        /// <summary>
        /// Both constructors only pass through to Exception, so a parse failure carries at most a
        /// message and no inner exception.
        /// </summary>
        public ControlVersionParseException() {}

        public ControlVersionParseException(string message) : base(message) {}
    }
}
