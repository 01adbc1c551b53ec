using System.Threading.Tasks;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Refit;

namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Refit applies this header to every method below, so each [Body] argument is sent as JSON.
    /// </summary>
    [Headers("Content-Type: application/json")]
    public interface IAuthenticationApi
    {
        [Post("/register")]
        Task<Response<AuthenticationResponseSuccess>> RegisterUser([Body] RegistrationRequest registration);

        [Post("/login")]
        Task<Response<AuthenticationResponseSuccess>> LoginUser([Body] LoginRequest loginRequest);

        [Post("/logout")]
        Task<BaseResponse> LogoutUser([Body] LogoutRequest logout);
        
        [Post("/deleteAccount")]
        Task<BaseResponse> DeleteAccount([Body] DeleteAccountRequest deleteAccount);
        
        /// <summary>
        /// language fills the lang query parameter; only the reset request goes in the body.
        /// </summary>
        [Post("/requestPasswordReset?lang={language}")]
        Task<BaseResponse> ResetPassword([Body] ResetPasswordRequest reset, string language);
        
        [Post("/changePassword")]
        Task<Response<ChangePasswordResponseSuccess>> ChangePassword([Body] Models.ApiRequests.ChangePasswordRequest changePassword);
        
        [Post("/showMobileNumber")]
        Task<Response<ShowMobilePhoneNumberResponseSuccess>> ShowMobilePhoneNumber([Body] ShowMobilePhoneNumberRequest getMobilePhoneNumber);
        
        [Post("/changeMobileNumber")]
        Task<BaseResponse> ChangeMobilePhoneNumber([Body] ChangeMobilePhoneNumberRequest changeMobileNumber);
        
        [Post("/changeEmail")]
        Task<Response<ChangeEmailResponseSuccess>> ChangeEmailAddress([Body] ChangeEmailRequest changeEmailAddress);
    }
    
    /// <summary>
    /// Response codes for (mostly) consistency and error reporting
    /// </summary>
    public enum ApiResponseCode
    {
        /// <summary>
        /// The values are not in numeric order. C# accepts a reused value without warning, so check
        /// that a new code is unused before adding it.
        /// </summary>
        RegistrationSucceeded = 21,             // SUCCESS
        LoginSucceeded = 22,                    // SUCCESS
        BackupStateSucceeded = 29,              // SUCCESS
        ChangePasswordSucceeded = 23,           // SUCCESS
        ResetPasswordSucceeded = 24,            // SUCCESS
        ChangeEmailSuccess = 30,                // SUCCESS
        /// <summary>
        /// Both this name and the next have the value 51. A switch can use only one of them as a
        /// case label, and turning 51 back into a name may give either one.
        /// </summary>
        NoUserTooManyAuthenticationRequests = 51, // Invalid request: No mail AND too many failed requests
        MandatoryCredentialsAreMissing = 51,
        UserExists = 52,                        // FAIL: User already exists (at "/register")
        UsernameOrPasswordWrong = 53,           // FAIL: User is found, but credentials are wrong
        NoUserFoundForLogin = 54,               // FAIL: Login failed completely
        InternalServerError = 500,              // FAIL: Internal Server issue
        /// <summary>
        /// Codes 200, 404, 429 and 500 sit in the same enum as the two-digit codes, so a response
        /// carries a single code either way.
        /// </summary>
        RequestSucceeded = 200,                 // General success
        OldPasswordWrong = 55,                  // Failed to verify password for new backup
        NoUserFoundForReset = 56,               // Failed to verify mail for reset
        NoMobileNumber = 57,                    // NO mail address found, no number was given in request
        DeviceMismatch = 61,                    // Device (location) matching failed 
        NoBackupForDevice = 62,                 // Given device ID does not have a backup
        AccesstokenInvalid = 63,                // No access token was given
        NoBackupForUser = 64,                   // No user was not have any assigned backups
        OldDeviceIdMismatch = 65,               // The given deviceID does not match the deviceID of any backup of the user
        NoBackupForOldDevice = 66,              // Given device ID does not have a backup
        NoData = 58,                            // Request or data validation failed
        EmailAlreadyInUse = 70,                 // Email already used by someone else
        NoUserWithGivenMail = 404,              // No User with given mail address found in database
        TooManyAuthenticationRequests = 429,    // Too many failed authentication attempts
    }
}
