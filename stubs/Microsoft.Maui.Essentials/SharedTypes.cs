// Stands in for the e-mail and share-file types, which Microsoft.Maui.Essentials
// (Microsoft.Maui.ApplicationModel.Communication, .DataTransfer) and Xamarin.Essentials hold
// alike: written once, compiled into both stand-ins (the Xamarin.Essentials one defines
// XAMARIN_ESSENTIALS).
#if XAMARIN_ESSENTIALS
namespace Xamarin.Essentials
#else
namespace Microsoft.Maui.ApplicationModel.Communication
#endif
{
    public enum EmailBodyFormat { PlainText, Html }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; }
        public List<string> Cc { get; set; }
        public List<string> Bcc { get; set; }
        public List<EmailAttachment> Attachments { get; set; }
    }
}

#if XAMARIN_ESSENTIALS
namespace Xamarin.Essentials
#else
namespace Microsoft.Maui.ApplicationModel.DataTransfer
#endif
{
    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(ShareFile file) => File = file;

        public ShareFile File { get; set; }
    }
}
