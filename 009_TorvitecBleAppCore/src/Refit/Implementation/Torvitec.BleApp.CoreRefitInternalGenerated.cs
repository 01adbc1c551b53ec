#pragma warning disable
namespace Refit.Implementation
{
    /// <summary>
    /// These attributes keep the container out of code coverage and out of editor completion lists
    /// (EditorBrowsableState.Never). DebuggerNonUserCode makes the debugger step over it. The
    /// Preserve attribute is the project's own type from the CoreRefitInternalGenerated namespace.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Torvitec.BleApp.CoreRefitInternalGenerated.PreserveAttribute]
    [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    static class Generated
    {
        /// <summary>
        /// The container's attribute set is repeated on each nested class because attributes on an
        /// outer type do not apply to the types nested in it. This class serves IAuthenticationApi,
        /// and every member forwards to the request builder.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Torvitec.BleApp.CoreRefitInternalGenerated.PreserveAttribute]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        class TorvitecBleAppCoreWebApiIAuthenticationApi : global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi
        {
            /// <summary>
            /// Set once in the constructor and never replaced, so every call on this instance goes
            /// through the same builder. No null check is done, so a null builder turns each call
            /// into a NullReferenceException at the BuildRestResultFuncForMethod call.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// The client is passed as the first argument to every request function. Its settings,
            /// such as the base address, shape each request built for this interface.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Refit creates the instance with exactly these two arguments in this order: client
            /// first, builder second. Changing the parameter list stops Refit from constructing the
            /// class.
            /// </summary>
            public TorvitecBleAppCoreWebApiIAuthenticationApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// The single request object is wrapped in a one-element array. The Type array lists
            /// the parameter types in the same order, so the builder picks the interface method
            /// named RegisterUser that takes exactly one RegistrationRequest. Argument order and
            /// type order must stay in step.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>> RegisterUser(global::Torvitec.BleApp.Core.Models.ApiRequests.RegistrationRequest registration)
            {
                var arguments = new object[] { registration };
                // BuildRestResultFuncForMethod returns a function, and the trailing (Client,
                // arguments) runs it straight away. The function's result is typed as object,
                // hence the cast to the Response task. If the builder produced a different task
                // type, the cast would throw InvalidCastException here, not inside the request.
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("RegisterUser", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.RegistrationRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Follows the same pattern as RegisterUser with a LoginRequest. The name string
            /// "LoginUser" must match the interface method name exactly, because the builder looks
            /// the method up by that string, not by this method's own name.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>> LoginUser(global::Torvitec.BleApp.Core.Models.ApiRequests.LoginRequest loginRequest)
            {
                var arguments = new object[] { loginRequest };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("LoginUser", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.LoginRequest) } )(Client, arguments);
            }

            /// <summary>
            /// A logout yields a BaseResponse task instead of a Response wrapper. That return type
            /// only affects the cast; the request function itself comes from the interface's
            /// declaration of LogoutUser.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> LogoutUser(global::Torvitec.BleApp.Core.Models.ApiRequests.LogoutRequest logout)
            {
                var arguments = new object[] { logout };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("LogoutUser", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.LogoutRequest) } )(Client, arguments);
            }

            /// <summary>
            /// The DeleteAccountRequest is forwarded unchanged. The arguments array is new on every
            /// call, so concurrent calls on one instance do not share argument storage.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> DeleteAccount(global::Torvitec.BleApp.Core.Models.ApiRequests.DeleteAccountRequest deleteAccount)
            {
                var arguments = new object[] { deleteAccount };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("DeleteAccount", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.DeleteAccountRequest) } )(Client, arguments);
            }

            /// <summary>
            /// This method takes two arguments. For example, a call with a request object and the
            /// string "de" produces the array { reset, "de" } and the types { ResetPasswordRequest,
            /// string }. The builder matches ResetPassword by both types in order, and uses the
            /// second array slot for the language parameter. Swapping the two array entries without
            /// swapping the types would pair the string with the wrong parameter.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> ResetPassword(global::Torvitec.BleApp.Core.WebApi.ResetPasswordRequest reset, string language)
            {
                var arguments = new object[] { reset, language };
                // The request type here comes from the WebApi namespace, not the ApiRequests
                // namespace the other request models use. The typeof must name that exact type, or
                // the builder will not find the method.
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("ResetPassword", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.WebApi.ResetPasswordRequest), typeof(string) } )(Client, arguments);
            }

            /// <summary>
            /// Returns a Response wrapping ChangePasswordResponseSuccess. The generic argument in
            /// the cast must equal the interface's declared return type, or the cast fails at run
            /// time.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangePasswordResponseSuccess>> ChangePassword(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangePasswordRequest changePassword)
            {
                var arguments = new object[] { changePassword };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangePasswordResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("ChangePassword", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangePasswordRequest) } )(Client, arguments);
            }

            /// <summary>
            /// The parameter name getMobilePhoneNumber differs from the method name, but only its
            /// position and type matter to the builder. It sits alone in slot 0, typed
            /// ShowMobilePhoneNumberRequest.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShowMobilePhoneNumberResponseSuccess>> ShowMobilePhoneNumber(global::Torvitec.BleApp.Core.Models.ApiRequests.ShowMobilePhoneNumberRequest getMobilePhoneNumber)
            {
                var arguments = new object[] { getMobilePhoneNumber };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShowMobilePhoneNumberResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("ShowMobilePhoneNumber", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ShowMobilePhoneNumberRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Forwards the change request and expects a plain BaseResponse task back, the same
            /// shape as LogoutUser and DeleteAccount.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> ChangeMobilePhoneNumber(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeMobilePhoneNumberRequest changeMobileNumber)
            {
                var arguments = new object[] { changeMobileNumber };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("ChangeMobilePhoneNumber", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeMobilePhoneNumberRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Returns a Response wrapping ChangeEmailResponseSuccess. As with the other wrapped
            /// responses, the cast only succeeds if the interface declares that same Task type.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangeEmailResponseSuccess>> ChangeEmailAddress(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeEmailRequest changeEmailAddress)
            {
                var arguments = new object[] { changeEmailAddress };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangeEmailResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("ChangeEmailAddress", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeEmailRequest) } )(Client, arguments);
            }
            /// <summary>
            /// Explicit interface implementation. A call made through an IAuthenticationApi
            /// reference lands here, not on the public RegisterUser above. A call on the concrete
            /// class type reaches the public one. Both paths must stay identical, so any change to
            /// one body has to be repeated in the other.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.RegisterUser(global::Torvitec.BleApp.Core.Models.ApiRequests.RegistrationRequest registration)
            {
                var arguments = new object[] { registration };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("RegisterUser", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.RegistrationRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface-only path for LoginUser, with the same lookup string and type array as the
            /// public method. It resolves to the same interface method in the builder.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.LoginUser(global::Torvitec.BleApp.Core.Models.ApiRequests.LoginRequest loginRequest)
            {
                var arguments = new object[] { loginRequest };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.AuthenticationResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("LoginUser", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.LoginRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for LogoutUser. The cast target matches the public version's
            /// BaseResponse task.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.LogoutUser(global::Torvitec.BleApp.Core.Models.ApiRequests.LogoutRequest logout)
            {
                var arguments = new object[] { logout };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("LogoutUser", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.LogoutRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for DeleteAccount, built with one argument and one type.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.DeleteAccount(global::Torvitec.BleApp.Core.Models.ApiRequests.DeleteAccountRequest deleteAccount)
            {
                var arguments = new object[] { deleteAccount };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("DeleteAccount", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.DeleteAccountRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ResetPassword. It keeps the same two-slot order as the public
            /// method: request first, language string second.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.ResetPassword(global::Torvitec.BleApp.Core.WebApi.ResetPasswordRequest reset, string language)
            {
                var arguments = new object[] { reset, language };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("ResetPassword", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.WebApi.ResetPasswordRequest), typeof(string) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ChangePassword, with the Response-wrapped success type in the
            /// cast.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangePasswordResponseSuccess>> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.ChangePassword(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangePasswordRequest changePassword)
            {
                var arguments = new object[] { changePassword };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangePasswordResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("ChangePassword", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangePasswordRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ShowMobilePhoneNumber. It carries the same lookup string and
            /// single request type as the public method.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShowMobilePhoneNumberResponseSuccess>> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.ShowMobilePhoneNumber(global::Torvitec.BleApp.Core.Models.ApiRequests.ShowMobilePhoneNumberRequest getMobilePhoneNumber)
            {
                var arguments = new object[] { getMobilePhoneNumber };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShowMobilePhoneNumberResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("ShowMobilePhoneNumber", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ShowMobilePhoneNumberRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ChangeMobilePhoneNumber, returning a BaseResponse task.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.ChangeMobilePhoneNumber(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeMobilePhoneNumberRequest changeMobileNumber)
            {
                var arguments = new object[] { changeMobileNumber };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.BaseResponse>) requestBuilder.BuildRestResultFuncForMethod("ChangeMobilePhoneNumber", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeMobilePhoneNumberRequest) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ChangeEmailAddress, the last member of IAuthenticationApi handled
            /// by this class.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangeEmailResponseSuccess>> global::Torvitec.BleApp.Core.WebApi.IAuthenticationApi.ChangeEmailAddress(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeEmailRequest changeEmailAddress)
            {
                var arguments = new object[] { changeEmailAddress };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ChangeEmailResponseSuccess>>) requestBuilder.BuildRestResultFuncForMethod("ChangeEmailAddress", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.ChangeEmailRequest) } )(Client, arguments);
            }
        }
        
        /// <summary>
        /// This class serves IBackupApi with the same structure as the authentication class. Every
        /// method here takes a CancellationToken as its last parameter and returns the raw
        /// HttpResponseMessage rather than a typed model.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Torvitec.BleApp.CoreRefitInternalGenerated.PreserveAttribute]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        class TorvitecBleAppCoreWebApiIBackupApi : global::Torvitec.BleApp.Core.WebApi.IBackupApi
        {
            /// <summary>
            /// The builder for backup calls is held apart from the one in the authentication class.
            /// Each class gets its own builder through its constructor.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// This client is used for all four backup operations on this instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// This constructor uses the same client-then-builder order that Refit requires when it
            /// creates the instance.
            /// </summary>
            public TorvitecBleAppCoreWebApiIBackupApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// The cancellation token travels in the arguments array like any other value, and its
            /// Type array entry lets the builder match Save. Refit uses a CancellationToken
            /// parameter to cancel the HTTP send rather than treating it as request data.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> Save(global::Torvitec.BleApp.Core.Models.ApiRequests.SaveBackupRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, cancellationToken };
                // The cast targets Task of HttpResponseMessage. The caller gets the response
                // message itself and must read status and body on its own.
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Save", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.SaveBackupRequest), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Load has the same two-slot layout as Save, { request, cancellationToken }, with
            /// LoadBackupRequest as the first type.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> Load(global::Torvitec.BleApp.Core.Models.ApiRequests.LoadBackupRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Load", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.LoadBackupRequest), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// The access token is a plain string in slot 0. Where it ends up in the request, such
            /// as the path, query or header, is decided by the attributes on IBackupApi.Check, not
            /// here.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> Check(string accesstoken, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { accesstoken, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Check", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Update mirrors Save and Load with an UpdateBackupRequest. Keep the token last in
            /// both arrays so the types still line up with the interface signature.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> Update(global::Torvitec.BleApp.Core.Models.ApiRequests.UpdateBackupRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Update", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.UpdateBackupRequest), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }
            /// <summary>
            /// Interface path for Save. Calls through an IBackupApi reference reach this body
            /// instead of the public one above.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IBackupApi.Save(global::Torvitec.BleApp.Core.Models.ApiRequests.SaveBackupRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Save", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.SaveBackupRequest), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for Load, with the same arguments and types as the public method.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IBackupApi.Load(global::Torvitec.BleApp.Core.Models.ApiRequests.LoadBackupRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Load", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.LoadBackupRequest), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for Check, pairing the string token with the cancellation token.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IBackupApi.Check(string accesstoken, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { accesstoken, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Check", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for Update, the final backup operation.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IBackupApi.Update(global::Torvitec.BleApp.Core.Models.ApiRequests.UpdateBackupRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("Update", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.UpdateBackupRequest), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }
        }
        
        /// <summary>
        /// Serves IInAppPurchaseVerificationApi, which has a single method. The layout is the same
        /// as the other classes: a readonly builder, a client property, and a two-argument
        /// constructor.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Torvitec.BleApp.CoreRefitInternalGenerated.PreserveAttribute]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        class TorvitecBleAppCoreWebApiIInAppPurchaseVerificationApi : global::Torvitec.BleApp.Core.WebApi.IInAppPurchaseVerificationApi
        {
            /// <summary>
            /// This builder resolves VerifyReceipt against this interface alone.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// This client carries the receipt verification request.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Uses the client-then-builder signature Refit expects.
            /// </summary>
            public TorvitecBleAppCoreWebApiIInAppPurchaseVerificationApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Sends the receipt request together with a platform string. For example, arguments {
            /// request, "ios" } go with types { VerifyReceiptRequest, string }. How the platform
            /// value is placed in the request depends on the interface's attributes for
            /// VerifyReceipt.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.VerifyReceiptResponse> VerifyReceipt(global::Torvitec.BleApp.Core.Models.ApiRequests.VerifyReceiptRequest request, string platform)
            {
                var arguments = new object[] { request, platform };
                // Unlike the backup calls, the result is cast to a VerifyReceiptResponse task, so
                // the builder's function yields the typed model, not the raw message.
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.VerifyReceiptResponse>) requestBuilder.BuildRestResultFuncForMethod("VerifyReceipt", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.VerifyReceiptRequest), typeof(string) } )(Client, arguments);
            }
            /// <summary>
            /// Interface path for VerifyReceipt. Callers holding the interface type reach this
            /// copy.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.VerifyReceiptResponse> global::Torvitec.BleApp.Core.WebApi.IInAppPurchaseVerificationApi.VerifyReceipt(global::Torvitec.BleApp.Core.Models.ApiRequests.VerifyReceiptRequest request, string platform)
            {
                var arguments = new object[] { request, platform };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.VerifyReceiptResponse>) requestBuilder.BuildRestResultFuncForMethod("VerifyReceipt", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.Models.ApiRequests.VerifyReceiptRequest), typeof(string) } )(Client, arguments);
            }
        }
        
        /// <summary>
        /// Serves IKeyExchangeApi, which handles share tokens for keys. It has six methods, each
        /// with a public copy and an explicit interface copy, and every one ends with a
        /// CancellationToken parameter.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Torvitec.BleApp.CoreRefitInternalGenerated.PreserveAttribute]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        class TorvitecBleAppCoreWebApiIKeyExchangeApi : global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi
        {
            /// <summary>
            /// The builder for key exchange calls, fixed for the life of this instance.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// This client carries every share-token request made by this instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Uses the same required constructor shape as the other classes.
            /// </summary>
            public TorvitecBleAppCoreWebApiIKeyExchangeApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Takes the token string and the cancellation token. Its lookup name
            /// "ForcefullyDeleteKeyForShareToken" is distinct from "DeleteKeyForShareToken" below,
            /// which has the same parameter types. Only the name string tells the two apart in the
            /// builder.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> ForcefullyDeleteKeyForShareToken(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("ForcefullyDeleteKeyForShareToken", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Has the same two types as the forceful delete. Copying a body from one method to the
            /// other without updating the name string would send the wrong request.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> DeleteKeyForShareToken(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("DeleteKeyForShareToken", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Three arguments: { token, language, cancellationToken }, typed { string, string,
            /// CancellationToken }. The two strings are told apart only by position, so putting
            /// language before token would silently swap their roles.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> RetrieveKeyForShareToken(string token, string language, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, language, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("RetrieveKeyForShareToken", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Has the same three-slot layout and types as RetrieveKeyForShareToken. It is reached
            /// only through the name "ResendPasswordForShareToken".
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> ResendPasswordForShareToken(string token, string language, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, language, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("ResendPasswordForShareToken", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Here the second string is the password parameter pw instead of a language. The types
            /// match the two methods above, so again the name string and argument position select
            /// the behaviour.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> RetrieveKeyForShareTokenWithPassword(string token, string pw, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, pw, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("RetrieveKeyForShareTokenWithPassword", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Sends a KeyChainExchangePayload and casts the result to a Response wrapping
            /// ShareToken. This typed return differs from the raw HttpResponseMessage the other key
            /// exchange calls give back.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>> ExchangeKeyForShareToken(global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload payload, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { payload, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>>) requestBuilder.BuildRestResultFuncForMethod("ExchangeKeyForShareToken", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Four arguments, in order: sendType, contact, payload, cancellationToken. The type
            /// array { string, string, KeyChainExchangePayload, CancellationToken } must follow the
            /// same order, and the two leading strings are matched by position alone.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>> ExchangeKeyForShareTokenWith2Fa(string sendType, string contact, global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload payload, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { sendType, contact, payload, cancellationToken };
                // The builder finds the four-parameter method by name and types, and runs the
                // returned function with the shared client. It returns the same ShareToken
                // response type as the payload-only exchange.
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>>) requestBuilder.BuildRestResultFuncForMethod("ExchangeKeyForShareTokenWith2Fa", new global::System.Type[] { typeof(string), typeof(string), typeof(global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }
            /// <summary>
            /// Interface path for the forceful delete. It must keep its distinct name string, just
            /// like the public copy.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.ForcefullyDeleteKeyForShareToken(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("ForcefullyDeleteKeyForShareToken", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for DeleteKeyForShareToken, with the same two-slot layout.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.DeleteKeyForShareToken(string token, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("DeleteKeyForShareToken", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for RetrieveKeyForShareToken, keeping token before language.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.RetrieveKeyForShareToken(string token, string language, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, language, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("RetrieveKeyForShareToken", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ResendPasswordForShareToken, with the same three slots and types
            /// as its public copy.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.ResendPasswordForShareToken(string token, string language, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, language, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("ResendPasswordForShareToken", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for the password-based retrieval, with token, pw and cancellation
            /// token in that order.
            /// </summary>
            global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.RetrieveKeyForShareTokenWithPassword(string token, string pw, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { token, pw, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::System.Net.Http.HttpResponseMessage>) requestBuilder.BuildRestResultFuncForMethod("RetrieveKeyForShareTokenWithPassword", new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for ExchangeKeyForShareToken, casting to the Response-wrapped
            /// ShareToken task.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.ExchangeKeyForShareToken(global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload payload, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { payload, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>>) requestBuilder.BuildRestResultFuncForMethod("ExchangeKeyForShareToken", new global::System.Type[] { typeof(global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }

            /// <summary>
            /// Interface path for the four-argument exchange, the last member of IKeyExchangeApi.
            /// Its arrays must keep the same order as the public method above.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>> global::Torvitec.BleApp.Core.WebApi.IKeyExchangeApi.ExchangeKeyForShareTokenWith2Fa(string sendType, string contact, global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload payload, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { sendType, contact, payload, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Torvitec.BleApp.Core.Models.ApiResponses.Response<global::Torvitec.BleApp.Core.Models.ApiResponses.ShareToken>>) requestBuilder.BuildRestResultFuncForMethod("ExchangeKeyForShareTokenWith2Fa", new global::System.Type[] { typeof(string), typeof(string), typeof(global::Torvitec.BleApp.Core.KeyExchanging.KeyChainExchangePayload), typeof(global::System.Threading.CancellationToken) } )(Client, arguments);
            }
        }
    }
}
#pragma warning restore
