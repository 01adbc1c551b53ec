// Stand-in for the AmplitudeSharp package (Amplitude analytics client): a reporting service,
// so it logs each call to the console and drops the events; nothing is sent anywhere.
using System;
using System.IO;

namespace AmplitudeSharp
{
    public class AmplitudeService : IDisposable
    {
        private readonly Action<string> _log;

        private AmplitudeService(Action<string> log) => _log = log ?? Console.WriteLine;

        /// <summary>
        /// apiKey and persistenceStream are not used, unlike the library, which sends events with
        /// the key.
        /// </summary>
        public static AmplitudeService Initialize(string apiKey, string apiEndpoint, Action<string> logger = null, Stream persistenceStream = null)
        {
            var service = new AmplitudeService(logger);
            service._log($"Amplitude: initialized for {apiEndpoint} (events are dropped)");
            return service;
        }

        public void Identify(UserProperties user, DeviceProperties device) => _log($"Amplitude: identify user '{user?.UserId}' device '{device?.DeviceId}' (dropped)");

        public void Track(string eventType, object eventProperties) => _log($"Amplitude: track '{eventType}' (dropped)");

        public void Dispose(Stream persistenceStream) => _log("Amplitude: disposed, nothing queued");

        public void Dispose() => Dispose(null);
    }

    public class UserProperties
    {
        public string UserId { get; set; }
        public string AppVersion { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string AppIdentifier { get; set; }
        public string AppPackage { get; set; }
        public uint DashboardLibraryVersion { get; set; }
    }

    public class DeviceProperties
    {
        /// <summary>
        /// Only deviceId is kept; the other arguments are dropped, while the library's
        /// DeviceProperties keeps them for upload.
        /// </summary>
        public DeviceProperties(string deviceId, string platform, string osVersion, string osName, string model, string manufacturer, string language, string carrier)
        {
            DeviceId = deviceId;
        }

        public string DeviceId { get; }
    }
}

namespace AmplitudeSharp.Api
{
    public interface IAmplitudeApi
    {
        /// <summary>Outcome of an upload; nothing is uploaded here.</summary>
        public enum SendResult { }
    }
}

namespace AmplitudeSharp.Utils
{
    public static class DateTimeExtensions
    {
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public static long ToUnixEpoch(this DateTime time) => new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();
    }
}
