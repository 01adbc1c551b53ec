/*
 * Exception that SharingService.SendEmailAsync reports when composing an email fails as
 * unsupported or with a format error.
 */
using System;

namespace Torvitec.BleApp.Core.Services.Sharing.Exceptions
{
    public class MailClientNotFoundException : Exception
    {
        public MailClientNotFoundException()
        {
        }

        public MailClientNotFoundException(string message)
            : base(message)
        {
        }

        public MailClientNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
