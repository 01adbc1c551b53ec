using System.Text.Json.Serialization;
using Torvitec.BleApp.Core.WebApi;

namespace Torvitec.BleApp.Core.Models.ApiResponses
{
    /// <summary>
    /// Answer of the account endpoints: exactly one of Success and Error is set.
    /// </summary>
    public class Response<TSuccess>
    {
        [JsonPropertyName("success")] public TSuccess Success { get; set; }
        [JsonPropertyName("error")] public ResponseCode Error { get; set; }
    }

    public class BaseResponse : Response<ResponseCode>
    {
    }

    public class ResponseCode
    {
        [JsonPropertyName("code")] public ApiResponseCode Code { get; set; }
        [JsonPropertyName("message")] public string Message { get; set; }
    }

    /// <summary>
    /// Data is the access token, valid for TimeToLive seconds.
    /// </summary>
    public class AuthenticationResponseSuccess : ResponseCode
    {
        [JsonPropertyName("data")] public string Data { get; set; }
        [JsonPropertyName("ttl")] public int TimeToLive { get; set; }
        [JsonPropertyName("mobilenumber")] public string MobileNumber { get; set; }
    }

    /// <summary>
    /// Token is the new access token.
    /// </summary>
    public class ChangePasswordResponseSuccess : ResponseCode
    {
        [JsonPropertyName("token")] public string Token { get; set; }
    }

    /// <summary>
    /// Data is the new access token.
    /// </summary>
    public class ChangeEmailResponseSuccess : ResponseCode
    {
        [JsonPropertyName("data")] public string Data { get; set; }
    }

    public class ShowMobilePhoneNumberResponseSuccess : ResponseCode
    {
        [JsonPropertyName("mobilenumber")] public string MobileNumber { get; set; }
    }

    public class ShareToken
    {
        [JsonPropertyName("token")] public string Token { get; set; }
    }

    /// <summary>
    /// Answer for a key secured by a second factor: where its password was sent.
    /// </summary>
    public class KeyPasswordSecuredResponse
    {
        [JsonPropertyName("sendType")] public string SendType { get; set; }
        [JsonPropertyName("contact")] public string Contact { get; set; }
    }

    public class VerifyReceiptResponse
    {
        /// <summary>
        /// "valid" for a verified purchase.
        /// </summary>
        [JsonPropertyName("status")] public string Status { get; set; }
        [JsonPropertyName("purchase_id")] public string PurchaseId { get; set; }
    }

    /// <summary>
    /// The stored backup of an account: where and when (Unix seconds) it was saved; Data only in
    /// the answer to Load.
    /// </summary>
    public class BackupResponse
    {
        [JsonPropertyName("deviceId")] public string DeviceId { get; set; }
        [JsonPropertyName("deviceName")] public string DeviceName { get; set; }
        [JsonPropertyName("timestamp")] public int Timestamp { get; set; }
        [JsonPropertyName("data")] public string Data { get; set; }
    }
}
