/*
 * Converts an Android Uri to a .NET Uri through its string form, which must be absolute.
 */
using System;

namespace Torvitec.App.Android.Extensions.Android.Net
{
    public static class UriExtensions
    {
        public static Uri ToUri(this global::Android.Net.Uri uri)
        {
            return new Uri(uri.ToString(), UriKind.Absolute);
        }
    }
}
