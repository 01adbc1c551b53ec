using Android.Webkit;

namespace Torvitec.App.Android.Views
{
    /// <summary>
    /// Client of the bindable web view: with a client set, pages the view navigates to open in the
    /// view itself rather than in a browser.
    /// </summary>
    public class CustomWebViewClient : WebViewClient
    {
    }
}
