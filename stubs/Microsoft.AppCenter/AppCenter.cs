// Stand-in for Microsoft.AppCenter (AppCenter, .Analytics, .Crashes): a reporting service that
// logs each call to standard error and drops it; nothing is sent anywhere.
namespace Microsoft.AppCenter
{
    // Kept in this namespace rather than .Crashes: there it would clash with UTIL's ErrorReport in the
    // files that import both.
    public class ErrorReport
    {
    }

    public static class AppCenter
    {
        internal static void Log(string message) => Console.Error.WriteLine($"[AppCenter] {message}");

        public static void Start(string appSecret, params Type[] services) =>
            Log($"start {string.Join(", ", services.Select(s => s.Name))}");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static Task SetEnabledAsync(bool enabled)
        {
            AppCenter.Log($"analytics enabled: {enabled}");
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static Task SetEnabledAsync(bool enabled)
        {
            AppCenter.Log($"crashes enabled: {enabled}");
            return Task.CompletedTask;
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments) =>
            AppCenter.Log($"error dropped: {exception?.GetType().Name}: {exception?.Message}");
    }
}
