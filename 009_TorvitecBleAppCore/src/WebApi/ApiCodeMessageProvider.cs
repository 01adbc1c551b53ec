
/*
 * Maps an ApiResponseCode to a localized, user-facing error string from Strings, and returns an
 * empty string for any code that has no mapping.
 */
namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Provides messages for API Codes.
    /// </summary>
    public static class ApiCodeMessageProvider
    {
        /// <summary>
        /// Provides a fitting message for a <see cref="ApiResponseCode"/>.
        /// </summary>
        /// <param name="code"><see cref="ApiResponseCode"/>.</param>
        /// <returns>Message for an Apicode</returns>
        public static string MessageForApiCode(ApiResponseCode code)
        {
            switch (code)
            {
                case ApiResponseCode.UserExists:
                    return Strings.ErrorUserExists;
                case ApiResponseCode.UsernameOrPasswordWrong:
                    return Strings.ErrorWrongLogin;
                // Wrong credentials and an unknown user both produce the same login error text.
                case ApiResponseCode.NoUserFoundForLogin:
                    return Strings.ErrorWrongLogin;
                case ApiResponseCode.InternalServerError:
                    return Strings.ErrorServerError;
                case ApiResponseCode.NoUserFoundForReset:
                    return Strings.ErrorResetPasswordWrongEmail;
                case ApiResponseCode.OldPasswordWrong:
                    return Strings.ErrorChangePasswordWrongPassword;
                case ApiResponseCode.TooManyAuthenticationRequests:
                    return Strings.ErrorToManyAuthRequests;
                case ApiResponseCode.EmailAlreadyInUse:
                    return Strings.EmailAlreadyInUse;
                // Any other code yields string.Empty rather than an exception, so callers always
                // receive a string to check.
                default:
                    return string.Empty;
            }
        }
    }
}
