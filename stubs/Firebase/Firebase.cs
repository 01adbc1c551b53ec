// Stand-in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging: Firebase.Messaging) and
// Plugin.Firebase (Auth, CloudMessaging): a push service that logs each call to standard error and
// drops it. No token is issued and no message ever arrives.
using Android.Content;

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data;
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) => Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Log($"message from {message?.From}");
    }
}

namespace Plugin.Firebase.Auth
{
    public static class CrossFirebaseAuth
    {
        public static bool IsSupported => true;
    }
}

namespace Plugin.Firebase.CloudMessaging
{
    public static class CrossFirebaseCloudMessaging
    {
        public static FirebaseCloudMessagingImplementation Current { get; } = new FirebaseCloudMessagingImplementation();

        internal static void Log(string message) => Console.Error.WriteLine($"[Firebase] {message}");
    }

    public class FirebaseCloudMessagingImplementation
    {
        public static void OnNewIntent(Intent intent) => CrossFirebaseCloudMessaging.Log("new intent dropped");

        public Task CheckIfValidAsync()
        {
            CrossFirebaseCloudMessaging.Log("check");
            return Task.CompletedTask;
        }

        /// <summary>
        /// This stub logs and yields a null token, unlike Plugin.Firebase, which returns the
        /// device's Firebase Cloud Messaging registration token.
        /// </summary>
        public Task<string> GetTokenAsync()
        {
            CrossFirebaseCloudMessaging.Log("token requested: none issued");
            return Task.FromResult<string>(null);
        }

        public Task SubscribeToTopicAsync(string topic)
        {
            CrossFirebaseCloudMessaging.Log($"subscribe to {topic} dropped");
            return Task.CompletedTask;
        }
    }
}
