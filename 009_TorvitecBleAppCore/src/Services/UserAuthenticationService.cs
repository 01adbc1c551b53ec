/*
 * Manages the user's account against the authentication web API: login, registration, silent token
 * renewal, logout, account deletion, changes of password, email and mobile number, and a country
 * list for phone input. Each call goes through the client from the API provider. Successful
 * responses update two local stores: one holds the single current session record (login name,
 * token, expiry), the other holds the login name, hashed password and mobile number that later
 * renew the session without user input. Passwords leave the app only as uppercase hex SHA-256
 * digests. Login and logout publish an AuthenticationStatusMessage and wait for its completion
 * before going on, and logout or deletion then wipe device keys and app storage and publish
 * LogoutFinishedMessage. Readable API error bodies become response codes, while other failures
 * mostly become ApiCallException.
 */
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Reflection;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services.ExceptionMessageHandling;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using PhoneNumbers;
using Refit;
using SAL.DynamicStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// API service for user authentications.
    /// </summary>
    public class UserAuthenticationService : IUserAuthenticationService, IUserAccesstokenProvider
    {
        /// <summary>
        /// Wiped with DeleteAll during logout and account deletion, after the device keys have been
        /// removed.
        /// </summary>
        private readonly IStorageService _storageService;
        /// <summary>
        /// Holds the current session. Every write in this class first removes all records and then
        /// stores exactly one, so readers take element 0 as the session.
        /// </summary>
        private readonly IDynamicStorageManager<PersistableUserAuthentication> _authenticationStorage;
        /// <summary>
        /// Holds the login name, hashed password and mobile number, written only through
        /// StoreLoginData. RenewLogin, ChangePassword, UpdateMobilePhoneNumberAsync and
        /// UpdateEmailAdress read element 0 from it.
        /// </summary>
        private readonly IDynamicStorageManager<PersistableLoginData> _loginDataStorage;
        private readonly ILanguageInfo _languageInfo;
        private readonly ILogger _logger;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Its KnownDevices list decides which keychain entries are deleted on logout and account
        /// deletion.
        /// </summary>
        private readonly IAppliancesService _appliancesService;
        private readonly IKeyChainService _keyChainService;

        /// <summary>
        /// Supplies ClientName, sent as the Service field when logging in and registering.
        /// </summary>
        private readonly IApplicationConfiguration _applicationConfiguration;

        private readonly IApiProviderService _apiProvider;
        /// <summary>
        /// Receives every HttpRequestException caught by the API methods so it can raise a
        /// detailed, localized error.
        /// </summary>
        private readonly IExceptionMessageHandlingService _exceptionMessageHandlingService;
        /// <summary>
        /// Finds flag images among the embedded resources of the assembly that contains this class,
        /// set in the constructor.
        /// </summary>
        private EmbeddedResourceFinder _resourceFinder;

        /// <summary>
        /// Initializes the user authentication service.
        /// </summary>
        /// <param name="apiProvider">The <see cref="IApiProviderService"/> instance.</param>
        /// <param name="applicationConfiguration">The <see cref="IApplicationConfiguration"/> instance.</param>
        /// <param name="storageService">The <see cref="IStorageService"/> instance.</param>
        /// <param name="authenticationStorage">The <see cref="IDynamicStorageManager{T}"/> instance storing <see cref="PersistableUserAuthentication"/>.</param>
        /// <param name="loginDataStorage">The <see cref="IDynamicStorageManager{T}"/> instance storing <see cref="PersistableLoginData"/>.</param>
        /// <param name="languageInfo">The <see cref="ILanguageInfo"/> instance.</param>
        /// <param name="logger">The <see cref="ILogger"/> instance.</param>
        /// <param name="messenger">The <see cref="IMvxMessenger"/> instance.</param>
        /// <param name="appliancesService">The <see cref="IAppliancesService"/> instance.</param>
        /// <param name="keyChainService">The <see cref="IKeyChainService"/> instance.</param>
        /// <param name="exceptionMessageHandlingService">The <see cref="IExceptionMessageHandlingService"/> instance.</param>
        public UserAuthenticationService(
            IApiProviderService apiProvider,
            IApplicationConfiguration applicationConfiguration,
            IStorageService storageService,
            IDynamicStorageManager<PersistableUserAuthentication> authenticationStorage,
            IDynamicStorageManager<PersistableLoginData> loginDataStorage,
            ILanguageInfo languageInfo,
            ILogger logger,
            IMvxMessenger messenger,
            IAppliancesService appliancesService,
            IKeyChainService keyChainService,
            IExceptionMessageHandlingService exceptionMessageHandlingService)
        {
            Guard.NotNull(apiProvider, nameof(apiProvider));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(storageService, nameof(storageService));
            Guard.NotNull(authenticationStorage, nameof(authenticationStorage));
            Guard.NotNull(loginDataStorage, nameof(loginDataStorage));
            Guard.NotNull(languageInfo, nameof(languageInfo));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(messenger, nameof(messenger));
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(exceptionMessageHandlingService, nameof(exceptionMessageHandlingService));

            _apiProvider = apiProvider;
            _applicationConfiguration = applicationConfiguration;
            _storageService = storageService;
            _authenticationStorage = authenticationStorage;
            _loginDataStorage = loginDataStorage;
            _languageInfo = languageInfo;
            _logger = logger;
            _messenger = messenger;
            _appliancesService = appliancesService;
            _keyChainService = keyChainService;
            _exceptionMessageHandlingService = exceptionMessageHandlingService;

            // Initialize the resource finder.
            _resourceFinder = EmbeddedResource.Finder.InAssembly(Assembly.GetExecutingAssembly());
        }

        #region IUserAuthenticationService Members

        /// <summary>
        /// Checks if an user is logged in and validation is intact (not timed out).
        /// </summary>
        /// <returns>True, if user is logged in and validation is intact, else false.</returns>
        public async Task<bool> IsLoggedIn()
        {
            // Turns stored records into UserAuthentication instances. An empty store means nobody
            // is logged in.
            var records = (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).ToList();

            // Short-circuit order matters. With no record the result is false and no call is made.
            // A token still valid at the current reference time returns true offline. Only an
            // expired token triggers RenewLogin, and a LoginSucceeded result then makes this true.
            // Example: ValidUntil 10:00 and now 10:05 causes a silent re-login with the stored
            // digest. RenewLogin throws ApiCallException when no login data is stored, and that
            // surfaces from this task.
            return records.Count > 0 && (records[0].ValidUntil >= DateTimeReference.Now || await RenewLogin().ConfigureAwait(false) == ApiResponseCode.LoginSucceeded);
        }

        /// <summary>
        /// Gets login name (eMail address) of the currently logged in user.
        /// </summary>
        /// <returns>Login name (eMail address) of user, if user is logged in, else empty string.</returns>
        public async Task<string> LoginName()
        {
            // Reads the single session record. The name is whatever login, registration or an
            // email change stored last.
            var records = (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).ToList();

            if (records.Count > 0)
            {
                return records[0].LoginName;
            }

            // An empty string rather than null signals that no session is stored.
            return string.Empty;
        }

        /// <summary>
        /// Logs in an existing user.
        /// </summary>
        /// <param name="loginName">The user's login name (eMail address).</param>
        /// <param name="password">The user's password.</param>
        /// <returns>The response code of the login call.</returns>
        public async Task<ApiResponseCode> Login(string loginName, string password)
        {
            // Public entry point. The password arrives as plain text and must be hashed, and the
            // login counts as user-initiated, which is passed on in the status message.
            return await Login(loginName, password, false, true);
        }

        /// <summary>
        /// Shared by Login and RenewLogin. When passwordAlreadyHashed is true, the stored digest is
        /// sent as is and login data is not rewritten. userInteraction is forwarded in the
        /// AuthenticationStatusMessage. Returns the success code or the code from a readable API
        /// error body; every other outcome ends in an exception.
        /// </summary>
        private async Task<ApiResponseCode> Login(string loginName, string password, bool passwordAlreadyHashed, bool userInteraction)
        {
            var authApi = GetApi();
            // The server receives the digest, never the plain password. Stored login data keeps
            // the same digest so RenewLogin can send it again unchanged.
            string encryptedPassword = (passwordAlreadyHashed) ? password : HashPassword(password);
            var request = new LoginRequest
            {
                Email = loginName,
                Password = encryptedPassword,
                Service = _applicationConfiguration.ClientName
            };

            try
            {
                // Refit throws ApiException for non-success status codes, which the first catch
                // below handles.
                var loginResponse = await authApi.LoginUser(request);

                // A response without a Success part skips the storage steps and reaches the final
                // ApiCallException with the login error text.
                if (loginResponse.Success != null)
                {
                    // Store the auth data.
                    var userAuthentication = new UserAuthentication
                    {
                        LoginName = loginName,
                        Token = loginResponse.Success.Data,
                        ValidUntil = DateTimeReference.Now.Add(TimeSpan.FromSeconds(loginResponse.Success.TimeToLive))
                    };

                    // Removing before setting keeps exactly one session record. Example: a
                    // TimeToLive of 3600 gives a ValidUntil one hour after the current reference
                    // time.
                    await _authenticationStorage.RemoveAllAsync();

                    var record = PersistableUserAuthentication.ForInstance(userAuthentication);
                    await _authenticationStorage.SetAsync(new[] { record }).ConfigureAwait(false);

                    // Store the login name and password.
                    if (!passwordAlreadyHashed)
                    {
                        // Only a fresh, user-typed login updates the stored credentials, together
                        // with the mobile number returned by the server. A renewal keeps what is
                        // already stored.
                        await StoreLoginData(loginName, encryptedPassword, loginResponse.Success.MobileNumber);
                    }

                    // Announces the logged-in state. Subscribers report back through Completion,
                    // which is awaited below.
                    var statusMessage = new AuthenticationStatusMessage(this, true, userInteraction);
                    _messenger.Publish(statusMessage, withSynchronizationContext: false);

                    // Do not return the control flow here because it shall be ensured that neither the account backup nor the restoration has finished.
                    var messagingResponse = await statusMessage.Completion.ConfigureAwait(false);

                    // The forced logout asks for no confirmation and wipes local data. If Logout
                    // itself throws, the generic catch below wraps that exception instead.
                    if (messagingResponse == CompletionState.Faulted)
                    {
                        // The user is logged out again, so the login fails below.
                        await Logout(force: true);
                    }
                    else
                    {
                        // The success code is returned only once the subscribers have completed
                        // without fault.
                        return loginResponse.Success.Code;
                    }
                }
            }
            catch (ApiException apiEx)
            {
                // The full exception text is logged before any attempt to read the error body.
                _logger.LogError($"Login API call failed: {apiEx}");
                try
                {
                    // The error body uses the same envelope as a success response, and its
                    // Error.Code becomes the return value. If the body cannot be read or has no
                    // Error part, the failure is wrapped with the localized login error text.
                    var errorResponse = await apiEx.GetContentAsAsync<Response<AuthenticationResponseSuccess>>().ConfigureAwait(false);
                    return errorResponse.Error.Code;
                }
                catch (Exception ex)
                {
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorLogin, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                // Send the localized message.
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown by the forced logout, is rethrown as
                // ApiCallException carrying the exception's type name and message.
                throw new ApiCallException($"{ex.GetType().Name} {ex.Message}");
            }

            // Reached when Success was null, when the status message completed Faulted, or when
            // the HTTP error handler returned without throwing.
            throw new ApiCallException(Strings.ErrorLogin);
        }

        /// <summary>
        /// Replaces the stored credentials with one record. The password passed in must already be
        /// a digest, because RenewLogin sends it unchanged.
        /// </summary>
        private async Task StoreLoginData(string loginName, string password, string mobileNumber)
        {
            await _loginDataStorage.RemoveAllAsync();

            var loginRecord = PersistableLoginData.ForInstance(new UserLoginData { LoginName = loginName, Password = password, MobileNumber = mobileNumber });
            await _loginDataStorage.SetAsync(new[] { loginRecord }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes an existing account of a user.
        /// </summary>
        /// <returns><see cref="DeleteAccountResult.Success" /> if operation was successful, else <see cref="DeleteAccountResult.DeletionFailure" /> or <see cref="DeleteAccountResult.DataDeletionFailure" />.</returns>
        public async Task<DeleteAccountResult> DeleteAccount()
        {
            // Server-side deletion runs only when a session exists. Without one, the method goes
            // straight to local data removal.
            var records = (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).ToList();

            if (records.Count > 0)
            {
                var userAuthentication = records[0];
                var authApi = GetApi();

                // The request pairs the stored login name with the session token.
                var request = new DeleteAccountRequest
                {
                    Email = userAuthentication.LoginName,
                    Token = userAuthentication.Token
                };

                try
                {
                    var response = await authApi.DeleteAccount(request).ConfigureAwait(false);

                    // An Error part in the response returns before any local data is removed, so
                    // the local session and keys stay in place.
                    if (response.Error != null)
                    {
                        return DeleteAccountResult.DeletionFailure;
                    }
                }
                catch (ApiException apiException)
                {
                    try
                    {
                        // The body is only checked for readability and its content is not used. A
                        // readable body gives DeletionFailure, an unreadable one ApiCallException
                        // with the deletion error text.
                        await apiException.GetContentAsAsync<BaseResponse>().ConfigureAwait(false);
                        return DeleteAccountResult.DeletionFailure;
                    }
                    catch (Exception ex)
                    {
                        throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorDeleteAccount, ex));
                    }
                }
                catch (HttpRequestException httpException)
                {
                    // Send the localized message.
                    _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
                }
                catch (Exception ex)
                {
                    // Other failures become ApiCallException with the type name and message, and
                    // local data is kept.
                    throw new ApiCallException($"{ex.GetType().Name} {ex.Message}");
                }
            }

            try
            {
                // Keychain entries are removed per device while KnownDevices still lists them,
                // before DeleteAll clears storage. FetchKnownDevicesAsync then refreshes the
                // device list.
                foreach (var device in _appliancesService.KnownDevices)
                {
                    _keyChainService.DeleteKeysForDevice(device);
                }

                await _storageService.DeleteAll();
                await _appliancesService.FetchKnownDevicesAsync();

                // Subscribers learn that local data is gone. No AuthenticationStatusMessage is
                // sent on this path.
                var logoutMessage = new LogoutFinishedMessage(this);
                _messenger.Publish(logoutMessage, withSynchronizationContext: false);

                return DeleteAccountResult.Success;
            }
            catch
            {
                // Any failure during local cleanup, even after part of it finished, is reported as
                // DataDeletionFailure rather than thrown.
                return DeleteAccountResult.DataDeletionFailure;
            }
        }

        /// <summary>
        /// Logs out an existing user.
        /// </summary>
        /// <param name="force">If true, then no check about unsaved changes is made and no user confirmation is requested.</param>
        /// <returns><see cref="LogoutResult.Success" /> if operation was successful, else <see cref="LogoutResult.BackupFailure" /> or <see cref="LogoutResult.LogoutFailure" />.</returns>
        private async Task<LogoutResult> Logout(bool force)
        {
            // The session is read before the status message goes out, so the token sent for the
            // server logout is the one stored at that moment.
            var records = (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).ToList();

            // Do not return the control flow here because it shall be ensured that neither the account backup nor the restoration has finished
            // and that the possibly newly added and stored devices shall not be deleted (without a backup) after they are stored...
            var messagingResponse = new AuthenticationStatusMessage(this, false, !force);
            // The message carries logged-in false and userInteraction equal to !force. Awaiting
            // Completion holds the logout until the subscribers finish.
            _messenger.Publish(messagingResponse, withSynchronizationContext: false);
            var messageResult = await messagingResponse.Completion.ConfigureAwait(false);

            // A Faulted completion returns before the server call and before any local deletion,
            // leaving session, keys and storage as they were.
            if (messageResult == CompletionState.Faulted)
            {
                return LogoutResult.BackupFailure;
            }

            // Starts as Success. Only a failed server logout downgrades it, and local cleanup
            // still runs in that case.
            var result = LogoutResult.Success;

            // Without a stored session no server call is made, yet local data is still wiped and
            // Success is returned.
            if (records.Count > 0)
            {
                var userAuthentication = records[0];
                var authApi = GetApi();

                var request = new LogoutRequest
                {
                    Token = userAuthentication.Token
                };

                try
                {
                    await authApi.LogoutUser(request);
                }
                // Do not break if API call is not successful...
                catch
                {
                    // Any exception from the server call, network or API alike, is turned into
                    // LogoutFailure.
                    result = LogoutResult.LogoutFailure;
                }
            }

            // Same cleanup order as DeleteAccount: device keys first, then storage, then a refresh
            // of the device list.
            foreach (var device in _appliancesService.KnownDevices)
            {
                _keyChainService.DeleteKeysForDevice(device);
            }

            await _storageService.DeleteAll();
            await _appliancesService.FetchKnownDevicesAsync();

            // Published after cleanup whether or not the server logout succeeded.
            var logoutMessage = new LogoutFinishedMessage(this);
            _messenger.Publish(logoutMessage, withSynchronizationContext: false);

            return result;
        }

        /// <summary>
        /// Logs out an existing user.
        /// </summary>
        /// <returns><see cref="LogoutResult.Success" /> if operation was successful, else <see cref="LogoutResult.BackupFailure" /> or <see cref="LogoutResult.LogoutFailure" />.</returns>
        public Task<LogoutResult> Logout()
        {
            // A non-forced logout, announced to subscribers as user-initiated.
            return Logout(false);
        }

        /// <summary>
        /// Forces the logout of an existing user.
        /// </summary>
        public Task<LogoutResult> ForceLogout()
        {
            // Same path Login takes after a faulted status message. The status message carries
            // userInteraction false.
            return Logout(true);
        }

        /// <summary>
        /// Registers a new user.
        /// </summary>
        /// <param name="loginName">The user's login name (eMail address).</param>
        /// <param name="password">The user's password.</param>
        /// <param name="mobileNumber">The user's mobile number.</param>
        /// <returns>The response code of the registration call.</returns>
        public async Task<ApiResponseCode> Register(string loginName, string password, string mobileNumber = "")
        {
            var authApi = GetApi();
            // Hashed once and reused for both the request and the stored login data, so later
            // renewals send the same digest.
            var hashedPassword = HashPassword(password);

            var request = new RegistrationRequest
            {
                Email = loginName,
                Password = hashedPassword,
                MobileNumber = mobileNumber,
                Service = _applicationConfiguration.ClientName
            };

            try
            {
                var registrationResponse = await authApi.RegisterUser(request);

                // A null Success part falls through to the ApiCallException with the registration
                // error text.
                if (registrationResponse.Success != null)
                {
                    // Store the auth data.
                    var userAuthentication = new UserAuthentication
                    {
                        LoginName = loginName,
                        Token = registrationResponse.Success.Data,
                        ValidUntil = DateTimeReference.Now.Add(TimeSpan.FromSeconds(registrationResponse.Success.TimeToLive))
                    };

                    // Session and credentials are stored just as after a user login, so the new
                    // account is logged in at once.
                    await _authenticationStorage.RemoveAllAsync();

                    var record = PersistableUserAuthentication.ForInstance(userAuthentication);
                    await _authenticationStorage.SetAsync(new[] { record }).ConfigureAwait(false);

                    // Store the login name and password.
                    await StoreLoginData(loginName, hashedPassword, mobileNumber);

                    // Unlike Login, userInteraction is false and Completion is not awaited, so the
                    // success code is returned even if subscribers fault later.
                    var statusMessage = new AuthenticationStatusMessage(this, true, false);
                    _messenger.Publish(statusMessage, withSynchronizationContext: false);

                    return registrationResponse.Success.Code;
                }
            }
            catch (ApiException apiEx)
            {
                try
                {
                    // The error body shares the success envelope and its Error.Code is returned.
                    // An unreadable body becomes ApiCallException with the registration error
                    // text.
                    var errorResponse = await apiEx.GetContentAsAsync<Response<AuthenticationResponseSuccess>>().ConfigureAwait(false);
                    return errorResponse.Error.Code;
                }
                catch (Exception ex)
                {
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorRegister, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                // Send the localized message.
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                throw new ApiCallException($"{ex.GetType().Name} {ex.Message}");
            }

            throw new ApiCallException(Strings.ErrorRegister);
        }

        /// <summary>
        /// Logs in an existing user using the stored login data.
        /// </summary>
        /// <returns>The response code of the login call.</returns>
        public Task<ApiResponseCode> RenewLogin()
        {
            // Synchronous read of the stored credentials. Because this method is not async, the
            // exception below is thrown by the call itself rather than through a faulted task.
            var loginInformation = _loginDataStorage.Get();

            if (loginInformation.Count() > 0)
            {
                var loginData = loginInformation[0];

                // Sends the stored digest with passwordAlreadyHashed true, so it is not hashed
                // twice and the credentials are not rewritten. userInteraction false marks the
                // renewal as silent.
                return Login(loginData.LoginName, loginData.Password, true, false);
            }

            throw new ApiCallException("Error occured");
        }

        private IAuthenticationApi GetApi()
        {
            // Every API method in this class gets its client through this call.
            return _apiProvider.GetAuthenticationApi();
        }

        private string HashPassword(string password)
        {
            // SHA-256 over the UTF-8 bytes. BitConverter.ToString yields uppercase hex pairs
            // joined by dashes, such as "3A-F0-…", and removing the dashes leaves 64 uppercase hex
            // characters for the 32-byte digest. The same input always gives the same string.
            return BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "");
        }

        /// <summary>
        /// Gets the currently active accesstoken of the logged in user.
        /// </summary>
        /// <value>An accesstoken string.</value>
        public Task<string> CurrentAccesstoken
        {
            get
            {
                // Each read starts a new check that may renew the session over the network.
                return GetCurrentAccesstoken();
            }
        }

        private async Task<string> GetCurrentAccesstoken()
        {
            // IsLoggedIn may replace the stored session through RenewLogin, so the token is read
            // again afterwards instead of reusing an earlier read.
            if (await IsLoggedIn().ConfigureAwait(false))
            {
                return (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).FirstOrDefault()?.Token;
            }

            // Null, not empty, when no session is stored or renewal does not return
            // LoginSucceeded.
            return null;
        }

        /// <summary>
        /// Resets a users password.
        /// </summary>
        /// <param name="email">The user's login name (eMail address).</param>
        ///  <param name="useMobilenumber">Sends a reset code via SMS to the users mobile number</param>
        public async Task<ApiResponseCode> ResetPassword(string email, bool useMobilenumber)
        {
            // Needs no session or stored data; the email is sent as given.
            var request = new ResetPasswordRequest { Email = email, UseMobilenumber = useMobilenumber };
            var userApi = GetApi();

            try
            {
                // The current culture from the language info goes along with the request.
                var response = await userApi.ResetPassword(request, _languageInfo.CurrentCulture);

                if (response.Success != null)
                {
                    return response.Success.Code;
                }
            }
            catch (ApiException apiEx)
            {
                try
                {
                    // The error body is read as BaseResponse and its code returned. An unreadable
                    // body becomes ApiCallException with the reset error text.
                    var errorResponse = await apiEx.GetContentAsAsync<BaseResponse>().ConfigureAwait(false);
                    return errorResponse.Error.Code;
                }
                catch (Exception ex)
                {
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorResetPassword, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                // Send the localized message.
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                // Unlike Login and Register, other failures carry the localized reset error text
                // plus the exception.
                throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorResetPassword, ex));
            }

            // Reached when Success is null or the HTTP error handler returns.
            throw new ApiCallException(Strings.ErrorResetPassword);
        }

        /// <summary>
        /// Changes a users password by providing the new and the old password.
        /// </summary>
        /// <param name="oldPassword">The user&#39;s old password.</param>
        /// <param name="newPassword">The user&#39;s new password.</param>
        public async Task<ApiResponseCode> ChangePassword(string oldPassword, string newPassword)
        {
            // The email comes from stored login data, not the session record. With nothing stored,
            // ApiCallException is thrown before any call.
            var loginData = _loginDataStorage.Get();
            // Hashing always gives the same string for the same input, so this equals NewPassword
            // in the request, and it is what gets stored on success.
            var hashedNewPassword = HashPassword(newPassword);
            string email;
            string mobileNumber;

            if (loginData.Count() > 0)
            {
                var userCredentials = loginData[0];
                email = userCredentials.LoginName;
                mobileNumber = userCredentials.MobileNumber;
            }
            else
            {
                throw new ApiCallException(Strings.ErrorChangePassword);
            }

            var request = new ChangePasswordRequest
            {
                Email = email,
                OldPassword = HashPassword(oldPassword),
                NewPassword = HashPassword(newPassword),
            };

            var authApi = GetApi();

            try
            {
                var changePasswordResponse = await authApi.ChangePassword(request);

                if (changePasswordResponse.Success != null)
                {
                    // Update Token in storage
                    var userAuthentication = (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).ToList();

                    // The token is replaced by Success.Token while the login name and ValidUntil
                    // are kept, so the expiry does not move. Without a session record, only the
                    // credentials are updated.
                    if (userAuthentication.Count > 0)
                    {
                        var existingUserAuth = userAuthentication[0];

                        var newUserAuthentication = new UserAuthentication
                        {
                            LoginName = existingUserAuth.LoginName,
                            Token = changePasswordResponse.Success.Token,
                            ValidUntil = existingUserAuth.ValidUntil
                        };

                        await _authenticationStorage.RemoveAllAsync();

                        var record = PersistableUserAuthentication.ForInstance(newUserAuthentication);
                        await _authenticationStorage.SetAsync(new[] { record }).ConfigureAwait(false);
                    }

                    // Stores the new digest so later renewals use the new password; the mobile
                    // number is carried over unchanged.
                    await StoreLoginData(email, hashedNewPassword, mobileNumber);

                    return changePasswordResponse.Success.Code;
                }
            }
            catch (ApiException apiEx)
            {
                try
                {
                    // The error code from the body is returned. An unreadable body becomes
                    // ApiCallException with the change-password error text.
                    var errorResponse = await apiEx.GetContentAsAsync<BaseResponse>().ConfigureAwait(false);
                    return errorResponse.Error.Code;
                }
                catch (Exception ex)
                {
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorChangePassword, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                // Send the localized message.
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorChangePassword, ex));
            }

            // Reached when Success is null or the HTTP error handler returns.
            throw new ApiCallException(Strings.ErrorChangePassword);
        }
        
        /// <summary>
        /// Gets a users mobile phone number by its email address.
        /// </summary>
        /// <param name="email">The user&#39;s email.</param>
        public async Task<string> GetMobilePhoneNumberAsync(string email)
        {
            var authApi = GetApi();
            // Works for any email; no session or stored data is read.
            var request = new ShowMobilePhoneNumberRequest { Email = email };

            try
            {
                var response = await authApi.ShowMobilePhoneNumber(request).ConfigureAwait(false);

                if (response.Success != null)
                {
                    return response.Success.MobileNumber;
                }

                // A response without Success yields an empty string rather than an exception.
                return string.Empty;
            }
            catch (ApiException apiEx)
            {
                try
                {
                    var result = await apiEx.GetContentAsAsync<BaseResponse>();

                    // NoMobileNumber counts as a normal empty result. Any other code becomes
                    // ApiCallException with the message provided for that code.
                    if (result.Error.Code == ApiResponseCode.NoMobileNumber)
                    {
                        return string.Empty;
                    }
                    throw new ApiCallException(ApiCodeMessageProvider.MessageForApiCode(result.Error.Code));
                }
                catch (ApiCallException apiCallExc)
                {
                    // Passes the exception built above through, so the generic catch below does
                    // not wrap it a second time.
                    throw apiCallExc;
                }
                catch (Exception ex)
                {
                    // Unreadable error bodies get the show-number error text.
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorShowMobileNumber, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorShowMobileNumber, ex));
            }

            // Reached only when the HTTP error handler returns without throwing.
            throw new ApiCallException(Strings.ErrorShowMobileNumber);
        }

        /// <summary>
        /// Add a new or update an existing phone number for a user.
        /// </summary>
        /// <param name="mobilePhoneNumber">The new mobile phone number</param>
        public async Task<ApiResponseCode> UpdateMobilePhoneNumberAsync(string mobilePhoneNumber)
        {

            string currentPassword;
            string currentEmail;
            // Credentials come from stored login data. Without them, ApiCallException with the
            // wrong-login text is thrown before any call.
            var currentLoginData = _loginDataStorage.Get();

            if (currentLoginData.Count() > 0)
            {
                var userAuthData = currentLoginData[0];
                currentPassword = userAuthData.Password;
                currentEmail = userAuthData.LoginName;
            }
            else
            {
                throw new ApiCallException(Strings.ErrorWrongLogin);
            }

            // The stored password is already a digest, so it is sent without hashing and the user
            // is not asked for it.
            var request = new ChangeMobilePhoneNumberRequest
            {
                Email = currentEmail,
                Password = currentPassword,
                MobileNumber = mobilePhoneNumber
            };

            var authApi = GetApi();

            try
            {
                var changeMobileNumberResponse = await authApi.ChangeMobilePhoneNumber(request).ConfigureAwait(false);
                if (changeMobileNumberResponse.Success != null)
                {
                    // Storage is read again after the call and rewritten through StoreLoginData
                    // with the new number, keeping the login name and digest.
                    var currentLoginInformation = await _loginDataStorage.GetAsync().ConfigureAwait(false);
                    if (currentLoginInformation.Any())
                    {
                        var userAuthData = currentLoginInformation[0];
                        userAuthData.MobileNumber = mobilePhoneNumber;
                        await StoreLoginData(userAuthData.LoginName, userAuthData.Password, userAuthData.MobileNumber);
                    }

                }
                return changeMobileNumberResponse.Success.Code;
            }
            catch (ApiException apiEx)
            {
                try
                {
                    var errorResponse = await apiEx.GetContentAsAsync<BaseResponse>();
                    // The error code from the body is returned. Unreadable bodies and other
                    // failures reuse the change-password error texts.
                    return errorResponse.Error.Code;
                }
                catch (Exception ex)
                {
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorChangePassword, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                // Send the localized message.
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorChangePassword, ex));
            }

            // Reached only when the HTTP error handler returns without throwing.
            throw new ApiCallException(Strings.ErrorChangePassword);
        }

        /// <summary>
        /// Call the API to change the users email address and the storaged locally data.
        /// </summary>
        /// <param name="newEmailAddress">The new email address</param>
        /// <param name="password">The loginPassword</param>
        public async Task<ApiResponseCode> UpdateEmailAdress(string newEmailAddress, string password)
        {
            // The password the user just entered is hashed and sent, unlike
            // UpdateMobilePhoneNumberAsync, which sends the stored digest.
            var hashedPassword = HashPassword(password);

            string currentEmailAddress;
            // The current address comes from stored login data. With nothing stored,
            // ApiCallException is thrown before any call.
            var loginData = _loginDataStorage.Get();

            string mobileNumber;

            if (loginData.Count() > 0)
            {
                var userCredentials = loginData[0];
                currentEmailAddress = userCredentials.LoginName;
                mobileNumber = userCredentials.MobileNumber;
            }
            else
            {
                throw new ApiCallException(Strings.ErrorChangePassword);
            }

            var request = new ChangeEmailRequest
            {
                Email = currentEmailAddress,
                NewEmail = newEmailAddress,
                Password = hashedPassword
            };

            var authApi = GetApi();

            try
            {
                var changeEmailResponse = await authApi.ChangeEmailAddress(request).ConfigureAwait(false);

                if (changeEmailResponse.Success != null)
                {
                    // Update Token in storage
                    var userAuthentication = (await _authenticationStorage.GetAsync().ConfigureAwait(false)).Select(record => record.ToInstance()).ToList();

                    // The session record is replaced with the new login name and the token from
                    // Success.Data, keeping ValidUntil, so LoginName() returns the new address
                    // from now on.
                    if (userAuthentication.Count > 0)
                    {
                        var existingUserAuth = userAuthentication[0];

                        var newUserAuthentication = new UserAuthentication
                        {
                            LoginName = newEmailAddress,
                            Token = changeEmailResponse.Success.Data,
                            ValidUntil = existingUserAuth.ValidUntil
                        };

                        await _authenticationStorage.RemoveAllAsync().ConfigureAwait(false);

                        var record = PersistableUserAuthentication.ForInstance(newUserAuthentication);
                        await _authenticationStorage.SetAsync(new[] { record }).ConfigureAwait(false);
                    }

                    // Credentials are stored with the new address, the digest of the password just
                    // entered and the stored mobile number.
                    await StoreLoginData(newEmailAddress, hashedPassword, mobileNumber).ConfigureAwait(false);

                    return changeEmailResponse.Success.Code;
                }
            }
            catch (ApiException apiEx)
            {
                try
                {
                    var errorResponse = await apiEx.GetContentAsAsync<BaseResponse>().ConfigureAwait(false);
                    // The error code from the body is returned. Unreadable bodies and other
                    // failures carry the change-password error text.
                    return errorResponse.Error.Code;
                }
                catch (Exception ex)
                {
                    throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorChangePassword, ex));
                }
            }
            catch (HttpRequestException httpException)
            {
                // Send the localized message.
                _exceptionMessageHandlingService.ThrowDetailedHttpRequestException(httpException);
            }
            catch (Exception ex)
            {
                throw new ApiCallException(UserfacingExceptions.AppendMessage(Strings.ErrorChangePassword, ex));
            }

            // Reached when Success is null or the HTTP error handler returns.
            throw new ApiCallException(Strings.ErrorChangePassword);
        }

        /// <summary>
        /// Returns all available countries with flags and with mobile phone number area codes.
        /// </summary>
        public async Task<IList<MobileNumberCountrySelectorModel>> GetMobilePhoneCountryRegionCodesAsync()
        {
            // Filled from parallel workers, so items arrive in no fixed order.
            var mobilePhoneCountries = new List<MobileNumberCountrySelectorModel>();

            try
            {
                // PhoneNumberUtil comes from the MvvmCross IoC container. A resolve failure is
                // caught by the outer handler and yields an empty list.
                var libPhoneNumber = Mvx.IoCProvider.Resolve<PhoneNumberUtil>();
                libPhoneNumber.GetSupportedRegions();

                // Calling codes are numbers such as 44, each mapped to its main region code below.
                var supportedCodes = libPhoneNumber.GetSupportedCallingCodes();

                var countries = Country.Init();

                // Task.Run moves the blocking Parallel.ForEach off the caller's thread, and at
                // most 20 codes are processed at once.
                await Task.Run(() =>
                {
                    Parallel.ForEach(supportedCodes, new ParallelOptions { MaxDegreeOfParallelism = 20 }, code =>
                    {
                        // Example: calling code 44 maps to region GB, so a country with
                        // CountryCode GB is looked up and its flag is read from the resource
                        // gb.svg.png. Codes without a matching country entry are skipped.
                        var region = libPhoneNumber.GetRegionCodeForCountryCode(code).ToUpperInvariant();
                        var country = countries.FirstOrDefault(arg => arg.CountryCode == region);

                        if (country is null)
                        {
                            return;
                        }

                        try
                        {
                            byte[] iconData;

                            // A missing flag resource throws InvalidImplementationException, which
                            // the catch below ignores, so that code is left out of the list.
                            using (var inputStream = this.GetEmbeddedResourceByFileExtension(region.ToLowerInvariant() + ".svg.png").OpenStream())
                            using (var memoryStream = new MemoryStream())
                            {
                                inputStream.CopyTo(memoryStream);
                                iconData = memoryStream.ToArray();
                            }

                            var mobilePhoneCountry = new MobileNumberCountrySelectorModel
                            {
                                CountryCode = code.ToString(),
                                CountryName = country.CountryName,
                                Flag = iconData
                            };

                            // List<T> is not thread-safe, so each Add from the parallel workers is
                            // done under a lock on the list.
                            lock (mobilePhoneCountries)
                            {
                                mobilePhoneCountries.Add(mobilePhoneCountry);
                            }
                        }
                        catch (Exception)
                        {
                            // Ignore exception for this case.
                        }
                    });
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Something went wrong with PhoneUtil library.
                return new List<MobileNumberCountrySelectorModel>();
            }

            // Returns whatever was collected; a failure for one code only leaves that code out.
            return mobilePhoneCountries;
        }

        private EmbeddedResource GetEmbeddedResourceByFileExtension(string fileExtension)
        {
            // Narrows the finder by extension, then takes the first resource whose name ends with
            // a dot followed by the argument, so "gb.svg.png" matches a name ending in
            // ".gb.svg.png". No match throws InvalidImplementationException naming the requested
            // value.
            return _resourceFinder.WithFileExtension(fileExtension).All.FirstOrDefault(resource => resource.Name.EndsWith($".{fileExtension}"))
                   ?? throw new InvalidImplementationException($"Unable to find an embedded resource with name {fileExtension}.");
        }

        #endregion
    }
}
