/*
 * A WebView with two bindable properties. Text loads an HTML string directly, and RequestUrl loads
 * a web address over HTTPS with JavaScript enabled. The Register attribute gives the class a fixed
 * Java name that layouts can refer to.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Webkit;

namespace Torvitec.App.Android.Views
{
    [global::Android.Runtime.Register("eu.obratix.customers.torvitec.app.BindableWebView")]
    public class BindableWebView : WebView
    {
        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                // Null or empty text is ignored, so the current page and the stored text stay in
                // place.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _text = value;
                LoadDataWithBaseURL(null, _text, "text/html; charset=utf-8", "utf-8", null);
            }
        }


        private Uri _requestUri;

        public Uri RequestUrl
        {
            get => _requestUri;
            set
            {
                // The value is stored before the null check, so setting null clears the property
                // but leaves the loaded page.
                _requestUri = value;

                if (_requestUri == null)
                {
                    return;
                }

                var uriBuilder = new UriBuilder(_requestUri)
                {
                    Scheme = Uri.UriSchemeHttps,
                    Port = _requestUri.IsDefaultPort ? -1 : _requestUri.Port
                };

                SetWebViewClient(new CustomWebViewClient());
                Settings.LoadWithOverviewMode = true;
                Settings.UseWideViewPort = true;
                Settings.JavaScriptEnabled = true;
                LoadUrl(uriBuilder.Uri.AbsoluteUri);
            }
        }

        public BindableWebView(Context context) : base(context)
        {
        }

        public BindableWebView(Context context, IAttributeSet attribute) : base(context, attribute)
        {
        }
    }
}
