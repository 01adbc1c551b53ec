// Stand-in for Plugin.Share (CrossShare): a plain host with no browser or share sheet. Shares and
// opened links are written to the console; the clipboard text is kept in memory.
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
    }

    public class ShareOptions
    {
    }

    public class BrowserOptions
    {
    }

    public interface IShare
    {
        bool SupportsClipboard { get; }
        bool CanOpenUrl(string url);
        Task<bool> OpenBrowser(string url, BrowserOptions options = null);
        Task<bool> SetClipboardText(string text, string label = null);
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation : IShare
    {
        public string ClipboardText { get; private set; }

        public bool SupportsClipboard => true;

        /// <summary>
        /// Any absolute URI counts as openable here; the real plugin asks the platform whether
        /// something can open it.
        /// </summary>
        public bool CanOpenUrl(string url) => Uri.TryCreate(url, UriKind.Absolute, out _);

        public Task<bool> OpenBrowser(string url, BrowserOptions options = null)
        {
            ArgumentNullException.ThrowIfNull(url);
            Console.WriteLine($"[Share] open {url}");
            return Task.FromResult(true);
        }

        public Task<bool> SetClipboardText(string text, string label = null)
        {
            ArgumentNullException.ThrowIfNull(text);
            ClipboardText = text;
            return Task.FromResult(true);
        }

        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            ArgumentNullException.ThrowIfNull(message);
            Console.WriteLine("[Share] message shared");
            return Task.FromResult(true);
        }
    }
}
