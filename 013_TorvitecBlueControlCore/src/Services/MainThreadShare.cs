/*
 * Share service that forwards every member to the CrossShare.Current instance captured at
 * construction. The browser, clipboard and share calls are run through the main-thread dispatcher.
 * SupportsClipboard and CanOpenUrl answer directly on the calling thread.
 */
using System.Threading.Tasks;
using Torvitec.App.Core.Extensions;
using Torvitec.Core;
using MvvmCross.Base;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace Torvitec.BlueControl.Core.Services
{
    public class MainThreadShare : IShare
    {
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
        private readonly IShare _shareService;

        public MainThreadShare(IMvxMainThreadAsyncDispatcher mainThreadDispatcher)
        {
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));

            _mainThreadDispatcher = mainThreadDispatcher;
            _shareService = CrossShare.Current;
        }

        public bool SupportsClipboard => _shareService.SupportsClipboard;

        public bool CanOpenUrl(string url)
        {
            return _shareService.CanOpenUrl(url);
        }

        public Task<bool> OpenBrowser(string url, BrowserOptions options = null)
        {
            // Each task-returning call wraps the inner call in a lambda run by the dispatcher. The
            // arguments, including a null options or label, pass through unchanged.
            return MvxMainThreadDispatcherExtensions.ExecuteOnMainThreadAsync(_mainThreadDispatcher, () => _shareService.OpenBrowser(url, options));
        }

        public Task<bool> SetClipboardText(string text, string label = null)
        {
            return MvxMainThreadDispatcherExtensions.ExecuteOnMainThreadAsync(_mainThreadDispatcher, () => _shareService.SetClipboardText(text, label));
        }

        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            return MvxMainThreadDispatcherExtensions.ExecuteOnMainThreadAsync(_mainThreadDispatcher, () => _shareService.Share(message, options));
        }
    }
}
