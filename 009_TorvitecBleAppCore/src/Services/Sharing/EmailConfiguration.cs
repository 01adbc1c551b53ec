/*
 * Holds the fields of an outgoing email and converts implicitly into a MAUI EmailMessage for the
 * email composer.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Torvitec.BleApp.Core.Services.Sharing
{
    public class EmailConfiguration
    {
        public IList<string> To { get; set; } = new List<string>();
        public IList<string> Cc { get; set; } = new List<string>();
        public IList<string> Bcc { get; set; } = new List<string>();
        public IList<string> Attachments { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string Body { get; set; }
        public string BodyHtml { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }

        /// <summary>
        /// Copies the recipient and attachment lists into new lists and turns each attachment
        /// string into an EmailAttachment for that path. BodyHtml is not copied and the format is
        /// always PlainText whatever BodyFormat holds. A null configuration or null list property
        /// makes the conversion throw.
        /// </summary>
        public static implicit operator EmailMessage(EmailConfiguration config)
        {
            return new EmailMessage
            {
                Subject = config.Subject,
                Body = config.Body,
                BodyFormat = EmailBodyFormat.PlainText,
                To = config.To.ToList(),
                Cc = config.Cc.ToList(),
                Bcc = config.Bcc.ToList(),
                Attachments = config.Attachments.Select(a => new EmailAttachment(a)).ToList()
            };
        }
    }
}
