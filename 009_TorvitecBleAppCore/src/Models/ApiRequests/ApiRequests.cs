using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.Models.ApiRequests
{
    /// <summary>
    /// Bodies sent to the backend (see WebApi). Passwords are sent as their SHA-256 hex hash.
    /// </summary>
    public class RegistrationRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("password")] public string Password { get; set; }
        [JsonPropertyName("mobilenumber")] public string MobileNumber { get; set; }
        [JsonPropertyName("service")] public string Service { get; set; }
    }

    public class LoginRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("password")] public string Password { get; set; }
        [JsonPropertyName("service")] public string Service { get; set; }
    }

    public class LogoutRequest
    {
        [JsonPropertyName("token")] public string Token { get; set; }
    }

    public class DeleteAccountRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("token")] public string Token { get; set; }
    }

    public class ChangePasswordRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("oldpassword")] public string OldPassword { get; set; }
        [JsonPropertyName("newpassword")] public string NewPassword { get; set; }
    }

    public class ShowMobilePhoneNumberRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
    }

    public class ChangeMobilePhoneNumberRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("password")] public string Password { get; set; }
        [JsonPropertyName("mobilenumber")] public string MobileNumber { get; set; }
    }

    public class ChangeEmailRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("newemail")] public string NewEmail { get; set; }
        [JsonPropertyName("password")] public string Password { get; set; }
    }

    /// <summary>
    /// A store purchase to verify: the fields of the store's purchase JSON.
    /// </summary>
    public class VerifyReceiptRequest
    {
        [JsonPropertyName("productId")] public string ProductId { get; set; }
        [JsonPropertyName("developerPayload")] public string DeveloperPayload { get; set; }
        [JsonPropertyName("purchaseToken")] public string Token { get; set; }
    }

    /// <summary>
    /// Reads the backup of the account the access token belongs to.
    /// </summary>
    public class LoadBackupRequest
    {
        [JsonPropertyName("accesstoken")] public string Accesstoken { get; set; }
    }

    /// <summary>
    /// Creates the backup of an account that has none: the serialized data record and the phone
    /// it comes from.
    /// </summary>
    public class SaveBackupRequest : LoadBackupRequest
    {
        [JsonPropertyName("deviceId")] public string DeviceId { get; set; }
        [JsonPropertyName("deviceName")] public string DeviceName { get; set; }
        [JsonPropertyName("data")] public string Data { get; set; }
    }

    /// <summary>
    /// Replaces the backup of an account; the server refuses it (409) unless OldDeviceId is the
    /// phone the stored backup came from.
    /// </summary>
    public class UpdateBackupRequest : SaveBackupRequest
    {
        [JsonPropertyName("oldDeviceId")] public string OldDeviceId { get; set; }
    }
}
