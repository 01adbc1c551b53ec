// Stands in for Microsoft.Maui.Essentials' e-mail, contacts, sharing and file system
// (Microsoft.Maui.ApplicationModel.Communication, .DataTransfer, Microsoft.Maui.Storage): the served
// net10.0 build throws NotImplementedInReferenceAssemblyException for them. A plain Android host:
// e-mail and share requests are activity starts on the host, its address book is empty, and the
// cache directory lies under this machine's temp folder.
using Android.Content;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }

    public static class Email
    {
        public static IEmail Default { get; } = new HostEmail();

        private sealed class HostEmail : IEmail
        {
            public Task ComposeAsync(EmailMessage message)
            {
                // Only the To addresses reach the mailto data; the subject, body, copies and
                // attachments, which MAUI's Email puts into the message it opens, are dropped
                // here.
                var intent = new Intent("android.intent.action.SENDTO").SetData(Android.Net.Uri.Parse("mailto:" + string.Join(",", message?.To ?? new List<string>())));
                Platform.StartActivity(intent);
                return Task.CompletedTask;
            }
        }
    }

    public class ContactPhone
    {
        public string PhoneNumber { get; set; }
    }

    public class ContactEmail
    {
        public string EmailAddress { get; set; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }
        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
        public List<ContactEmail> Emails { get; set; } = new List<ContactEmail>();
    }

    public interface IContacts
    {
        Task<Contact> PickContactAsync();
        Task<IEnumerable<Contact>> GetAllAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>The host's address book holds no contact; picking one is cancelled.</summary>
    public static class Contacts
    {
        public static IContacts Default { get; } = new HostContacts();

        private sealed class HostContacts : IContacts
        {
            public Task<Contact> PickContactAsync() => Task.FromResult<Contact>(null);

            public Task<IEnumerable<Contact>> GetAllAsync(CancellationToken cancellationToken = default)
                => Task.FromResult(Enumerable.Empty<Contact>());
        }
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareTextRequest
    {
        public string Text { get; set; }
        public Rect PresentationSourceBounds { get; set; }
    }

    public interface IShare
    {
        Task RequestAsync(ShareTextRequest request);
        Task RequestAsync(ShareFileRequest request);
    }

    public static class Share
    {
        public static IShare Default { get; } = new HostShare();

        private sealed class HostShare : IShare
        {
            public Task RequestAsync(ShareTextRequest request) => Send(request.Text);

            /// <summary>
            /// A file goes out as its path in the text extra, where MAUI shares the file itself
            /// with its content type.
            /// </summary>
            public Task RequestAsync(ShareFileRequest request) => Send(request.File.FullPath);

            private static Task Send(string what)
            {
                var intent = new Intent("android.intent.action.SEND");
                intent.PutExtra("android.intent.extra.TEXT", what);
                Platform.StartActivity(intent);
                return Task.CompletedTask;
            }
        }
    }
}

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string CacheDirectory =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), AppDomain.CurrentDomain.FriendlyName, "cache")).FullName;
    }
}
