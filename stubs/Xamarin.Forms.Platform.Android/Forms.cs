// Stand-in for Xamarin.Forms' Android layer (Xamarin.Forms.Platform.Android): Forms.Init gives the
// served Xamarin.Forms the host services it needs to make pages; a page is hosted in a support
// fragment that holds it. Plain: nothing is rendered, the calling thread stands for the UI thread.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool _initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            if (_initialized) return;
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            _initialized = true;
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new TimerTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>Android's text sizes in sp.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16,
                NamedSize.Title => 24, _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the host stand-in");
            public void OpenUriAction(Uri uri) { }
            public void QuitApplication() { }

            /// <summary>Nothing is rendered, so a view has no native size.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
            }
        }

        /// <summary>Sends the animation signals about sixty times a second while enabled.</summary>
        private class TimerTicker : Ticker
        {
            private Timer _timer;
            protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 0, 16);
            protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class PageExtensions
    {
        /// <summary>A support fragment holding the page, for an activity's fragment frame.</summary>
        public static AndroidX.Fragment.App.Fragment CreateSupportFragment(this ContentPage view, Context context)
            => new EmbeddedSupportFragment(view);
    }

    public class EmbeddedSupportFragment : AndroidX.Fragment.App.Fragment
    {
        public EmbeddedSupportFragment(Page page) { Page = page; }

        public Page Page { get; }
    }
}
