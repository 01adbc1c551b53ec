/*
 * Holds the parts of an email to compose and turns them into a Xamarin.Essentials EmailMessage
 * through an implicit cast. The recipient and attachment lists start empty, so a configuration
 * that never touches them still converts.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace Torvitec.BlueControl.Core.Sharing
{
    public class EmailConfiguration
    {
        public IList<string> To { get; set; } = new List<string>();
        public IList<string> Cc { get; set; } = new List<string>();
        public IList<string> Bcc { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string Body { get; set; }
        public string BodyHtml { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public IList<string> Attachments { get; set; } = new List<string>();

        /// <summary>
        /// Each list is copied with ToList, so editing the configuration after the cast leaves the
        /// message unchanged. Each attachment path is wrapped in its own EmailAttachment.
        /// </summary>
        public static implicit operator EmailMessage(EmailConfiguration config)
        {
            return new EmailMessage()
            {
                Subject = config.Subject,
                Body = config.Body,
                BodyFormat = config.BodyFormat,
                To = config.To.ToList(),
                Cc = config.Cc.ToList(),
                Bcc = config.Bcc.ToList(),
                Attachments = config.Attachments
                    .Select(a => new EmailAttachment(a)).ToList()
            };
        }
    }
}
