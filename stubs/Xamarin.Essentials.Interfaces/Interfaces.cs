// Stand-in for Xamarin.Essentials.Interfaces (not served): the Essentials features behind
// interfaces, with one implementation each over the Xamarin.Essentials stand-in. A plain host: the
// app version is that of the program started, the clipboard keeps its text in memory, and shares
// and e-mails are written to the console.
using System.Reflection;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Interfaces
{
    public interface IAppInfo
    {
        Version Version { get; }
    }

    public interface IClipboard
    {
        Task SetTextAsync(string text);
    }

    public interface IDeviceInfo
    {
        DevicePlatform Platform { get; }
    }

    public interface IShare
    {
        Task RequestAsync(ShareFileRequest request);
    }

    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class AppInfoImplementation : IAppInfo
    {
        public Version Version => (Assembly.GetEntryAssembly() ?? typeof(AppInfoImplementation).Assembly).GetName().Version ?? new Version(0, 0);
    }

    public class ClipboardImplementation : IClipboard
    {
        public string Text { get; private set; }

        public Task SetTextAsync(string text)
        {
            Text = text;
            return Task.CompletedTask;
        }
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        public DevicePlatform Platform => DeviceInfo.Platform;
    }

    public class ShareImplementation : IShare
    {
        public Task RequestAsync(ShareFileRequest request)
        {
            ArgumentNullException.ThrowIfNull(request);
            Console.WriteLine($"[Share] file {request.File?.FullPath} ({request.File?.ContentType})");
            return Task.CompletedTask;
        }
    }

    public class EmailImplementation : IEmail
    {
        public Task ComposeAsync(EmailMessage message)
        {
            ArgumentNullException.ThrowIfNull(message);
            Console.WriteLine($"[Email] to {string.Join(", ", message.To ?? new List<string>())}: {message.Subject}{Environment.NewLine}{message.Body}");
            return Task.CompletedTask;
        }
    }
}
