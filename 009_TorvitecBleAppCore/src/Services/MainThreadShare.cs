namespace Torvitec.BleApp.Core.Services
{
    using MvvmCross.Base;
    using Plugin.Share.Abstractions;
    using System.Threading.Tasks;
    using Torvitec.Core;
    using Torvitec.App.Core.Extensions;

    /// <summary>
    /// Main thread based implementation of <see cref="IShare"/>.
    /// For details and documentation see <see xref="IShare"/>.
    /// </summary>
    public class MainThreadShare : IShare
    {
        /// <summary>
        /// Gets the main thread dispatcher.
        /// </summary>
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Gets the share service.
        /// </summary>
        private readonly IShare _shareService;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MainThreadShare"/> class.
        /// </summary>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <exception cref="ArgumentNullException">mainThreadDispatcher</exception>
        public MainThreadShare(IMvxMainThreadAsyncDispatcher mainThreadDispatcher)
        {
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            _mainThreadDispatcher = mainThreadDispatcher;
            // The wrapped share service is the plugin's global instance, fixed at construction;
            // only the dispatcher comes from the container.
            _shareService = Plugin.Share.CrossShare.Current;
        }

        /// <summary>
        /// Gets if the device has access to clipboard.
        /// </summary>
        public bool SupportsClipboard => _shareService.SupportsClipboard;

        /// <summary>
        /// Open a browser with the specified URL.
        /// </summary>
        /// <param name="url">The URL to open.</param>
        /// <returns>An awaitable task with the outcome value of the open action.</returns>
        /// <example>
        /// <code language="c#">
        /// var options = new BrowserOptions(); //optional
        /// options.ToolbarColor = System.Drawing.Color.Red; //optional
        /// options.PreferredControlColor = System.Drawing.Color.Blue; //optional
        /// await CrossShare.Current.OpenBrowser("http://github.com/", options);
        /// </code>
        /// </example>
        /// <exception cref="System.ArgumentNullException">url</exception>
        public Task<bool> OpenBrowser(string url, BrowserOptions options = default)
        {
            // The call runs on the main thread through the dispatcher, because the platform share
            // and browser APIs it wraps are used from UI code.
            return _mainThreadDispatcher.ExecuteBoolOnMainThreadAsync(() => _shareService.OpenBrowser(url, options));
        }

        /// <summary>
        /// Sets the clipboard text. Label is not supported on iOS.
        /// </summary>
        /// <returns>An awaitable task with the outcome value of the clipboard action.</returns>
        /// <param name="text">Text.</param>
        /// <param name="label">Label.</param>
        /// <example>
        /// <code language="c#">
        /// await CrossShare.Current.SetClipboardText("text copy", "title");
        /// </code>
        /// </example>
        /// <exception cref="System.ArgumentNullException">text</exception>
        public Task<bool> SetClipboardText(string text, string label = default)
        {
            // The clipboard is also set through the main thread dispatcher; the label is forwarded
            // as it is, even when left at its default.
            return _mainThreadDispatcher.ExecuteBoolOnMainThreadAsync(
                () => _shareService.SetClipboardText(text, label));
        }

        /// <summary>
        /// Shares the specified message.
        /// </summary>
        /// <returns>An awaitable task with the outcome value of the share action.</returns>
        /// <param name="message">Message to share.</param>
        /// <param name="options">Share options.</param>
        /// <exception cref="System.ArgumentNullException">message</exception>
        /// <example>
        /// <code language="c#">
        /// var options = new ShareOptions(); //optional
        /// options.ChooserTitle = "Title when share dialog comes up"; //optional title, Android only
        /// options.ExcludedUIActivityTypes = new[] { Xamarin.Essentials.ShareActivityType.PostToFacebook }; //optional exclude some sharing types, iOS only
        /// await CrossShare.Current.Share(message, options);
        /// </code>
        /// </example>
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            return _mainThreadDispatcher.ExecuteBoolOnMainThreadAsync(() => _shareService.Share(message, options));
        }

        /// <summary>
        /// Determines whether this instance can open the url sepecified.
        /// </summary>
        /// <returns><c>true</c> if this instance can open the specified URL otherwise, <c>false</c>.</returns>
        /// <param name="url">The URL to open.</param>
        /// <exception cref="System.ArgumentNullException">url</exception>
        public bool CanOpenUrl(string url)
        {
            // This one call is not dispatched and runs on the caller's thread, unlike the other
            // members, and returns its value directly.
            return _shareService.CanOpenUrl(url);
        }
    }
}
