using System.Text.Json.Serialization;

namespace AmplitudeLibrary
{
    // Received from Amplitude on successful upload with http 200
    // https://developers.amplitude.com/docs/http-api-v2#response
    //
    // Structure will then be converted using https://json2csharp.com/
    //
    // "code": int,
    // "events_ingested": int,
    // "payload_size_bytes": int,
    // "server_upload_time": 0
    internal struct SuccessResult
    {
        // Number of events that were successfully ingested with the request.
        public int Events { get; set; }

        // Number of payload bytes that were successfully ingested with the request.
        public int PayloadBytes { get; set; }

        // Server upload time in milliseconds from epoch.
        public DateTime ServerUploadTime { get; set; }
    }
}
