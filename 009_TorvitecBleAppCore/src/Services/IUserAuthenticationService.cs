namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.BleApp.Core.Models;
    using Torvitec.BleApp.Core.WebApi;

    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// User account at the backend service. Most calls report their outcome as ApiResponseCode
    /// instead of throwing, so callers must check the code. Logout only ends the session, while
    /// ForceLogout also deletes the user's data on the phone. Register sends an empty string when
    /// no mobile number is given. Mobile numbers use E.164: a leading plus, the country code, then
    /// the number, at most 15 digits. ResetPassword with useMobilenumber true sends the reset over
    /// the mobile number instead of by email. Changing the password needs the old one, and changing
    /// the email address needs the current password. GetMobilePhoneCountryRegionCodesAsync supplies
    /// the country codes for number entry.
    /// </summary>
    public interface IUserAuthenticationService
    {
        /// <summary>
        /// Request login to dashboard.
        /// </summary>
        /// <param name="email">E-Mail address.</param>
        /// <param name="password">Password.</param>
        /// <returns><see cref="ApiResponseCode" />.</returns>
        Task<ApiResponseCode> Login(string email, string password);

        /// <summary>
        /// Request logout from dashboard.
        /// </summary>
        /// <returns><see cref="LogoutResult" />.</returns>
        Task<LogoutResult> Logout();

        /// <summary>
        /// Request logout from dashboard and deletes user data from local device.
        /// </summary>
        /// <returns><see cref="LogoutResult" />.</returns>
        Task<LogoutResult> ForceLogout();

        /// <summary>
        /// Request account deletion over dashboard.
        /// </summary>
        /// <returns><see cref="DeleteAccountResult" />.</returns>
        Task<DeleteAccountResult> DeleteAccount();

        /// <summary>
        /// Request registration to dashboard.
        /// </summary>
        /// <param name="email">E-Mail address.</param>
        /// <param name="password">Password.</param>
        /// <param name="mobileNumber">Optional parameter. If not sent empty string will be used.</param>
        /// <returns><see cref="ApiResponseCode" />.</returns>
        Task<ApiResponseCode> Register(string email, string password, string mobileNumber = "");

        /// <summary>
        /// Renew login to dashboard.
        /// </summary>
        /// <returns><see cref="ApiResponseCode" />.</returns>
        Task<ApiResponseCode> RenewLogin();

        /// <summary>
        /// Check wether user is logged in to dashboard.
        /// </summary>
        /// <returns><see langword="true" />, if logged in; otherwise, <see langword="false"/>.</returns>
        Task<bool> IsLoggedIn();

        /// <summary>
        /// Request password reset to dashboard.
        /// </summary>
        /// <param name="email">E-Mail address.</param>
        /// <param name="useMobilenumber"> If true, reset password over mobile number will be send.</param>
        /// <returns><see cref="ApiResponseCode" />.</returns>
        Task<ApiResponseCode> ResetPassword(string email, bool useMobilenumber);

        /// <summary>
        /// Request for changing password.
        /// </summary>
        /// <param name="oldPassword">Old Password.</param>
        /// <param name="newPassword">New Password.</param>
        /// <returns>
        ///     <see cref="ApiResponseCode"/>.
        /// </returns>
        Task<ApiResponseCode> ChangePassword(string oldPassword, string newPassword);

        /// <summary>
        /// Retrieve email name from Service.
        /// </summary>
        Task<string> LoginName();

        /// <summary>
        /// Request retrieving mobile phone number of user.
        /// </summary>
        /// <param name="email">The email of user.</param>
        /// <returns>
        /// A mobile phone number in E.164 format.
        /// </returns>
        Task<string> GetMobilePhoneNumberAsync(string email);

        /// <summary>
        /// Request updating mobile phone number of user.
        /// </summary>
        /// <param name="mobilePhoneNumber">A mobile phone number in E.164 format.</param>
        /// <returns>
        ///     <see cref="ApiResponseCode"/>.
        /// </returns>
        Task<ApiResponseCode> UpdateMobilePhoneNumberAsync(string mobilePhoneNumber);

        /// <summary>
        /// Request retrieving country and country codes
        /// </summary>
        /// <returns>
        /// An <see cref="IList{MobileNumberCountrySelectorModel}"/>
        /// </returns>
        Task<IList<MobileNumberCountrySelectorModel>> GetMobilePhoneCountryRegionCodesAsync();

        /// <summary>
        /// Request email address update.
        /// </summary>
        /// <param name="newEmailAdress">The new email address of a user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>
        ///     <see cref="ApiResponseCode"/>.
        /// </returns>
        Task<ApiResponseCode> UpdateEmailAdress(string newEmailAdress, string password);
    }
}
