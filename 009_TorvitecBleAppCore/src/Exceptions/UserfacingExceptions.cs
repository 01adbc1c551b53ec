/*
 * Formats exception text for users, adding detail from FullMessage only when the
 * ConfigUserfacingExceptions build flag is on.
 */
using System;
using Torvitec.App.Core.Exceptions;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Localization;

namespace Torvitec.BleApp.Core.Exceptions
{
    public static class UserfacingExceptions
    {
        #region Public Properties

        private static bool ShouldDisplayExceptions => BuildConfigurations.ConfigUserfacingExceptions;

        #endregion

        #region Public methods

        public static string AppendMessage(string baseMessage, Exception exception)
        {
            if (!ShouldDisplayExceptions)
            {
                return baseMessage;
            }

            // Example with the flag on: the base message "Save failed" becomes "Save failed
            // (AdvancedMessage: …)", with the result of FullMessage inside the parentheses.
            return baseMessage + $" (AdvancedMessage: {exception.FullMessage()})";
        }

        public static string Message(Exception exception)
        {
            if (ShouldDisplayExceptions)
            {
                // With the flag on, the plain Message is replaced by the advanced text rather than
                // prefixed to it.
                return $"(AdvancedMessage: {exception.FullMessage()})";
            }

            return exception.Message;
        }

        #endregion
    }
}
