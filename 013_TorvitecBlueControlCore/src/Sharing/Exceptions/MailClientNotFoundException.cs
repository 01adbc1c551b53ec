/*
 * Exception raised by SharingService when the platform reports that composing email is not
 * supported, with the three standard exception constructors.
 */
using System;

namespace Torvitec.BlueControl.Core.Sharing.Exceptions
{
    public class MailClientNotFoundException : Exception
    {
        public MailClientNotFoundException()
        {
        }

        public MailClientNotFoundException(string message) : base(message)
        {
        }

        public MailClientNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
