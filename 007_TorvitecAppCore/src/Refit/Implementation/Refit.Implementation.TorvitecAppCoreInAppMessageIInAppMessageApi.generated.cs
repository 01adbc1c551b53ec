/*
 * Implements IInAppMessageApi for Refit. Each call packs its arguments into an object array and
 * runs a request function that IRequestBuilder builds from the interface method's name and
 * parameter types, using the held HttpClient. A public method and an explicit interface
 * implementation have identical bodies, so calls through the class and through the interface
 * behave alike.
 */
using Torvitec.App.CoreRefitInternalGenerated;

#pragma warning disable
namespace Refit.Implementation
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;

    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::Torvitec.App.CoreRefitInternalGenerated.Preserve]
    internal static class Generated
    {
        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Torvitec.App.CoreRefitInternalGenerated.Preserve]
        private class TorvitecAppCoreInAppMessageIInAppMessageApi : global::Torvitec.App.Core.InAppMessage.IInAppMessageApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Set once in the constructor together with the client and never replaced.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public TorvitecAppCoreInAppMessageIInAppMessageApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<HttpResponseMessage> GetAllInAppMessages(string appName, string languageId)
            {
                // The order must match the interface method's parameters, appName then languageId,
                // because the function receives them by position.
                var arguments = new object[] { appName, languageId };
                // The function is looked up by method name and exact parameter type list, and this
                // lookup runs again on every request.
                var func = requestBuilder.BuildRestResultFuncForMethod("GetAllInAppMessages", new Type[] { typeof(String), typeof(String) });
                // The function returns object, which is cast to the raw response task, so callers
                // receive the HttpResponseMessage itself.
                return (Task<HttpResponseMessage>)func(Client, arguments);
            }

            /// <inheritdoc />
            Task<HttpResponseMessage> global::Torvitec.App.Core.InAppMessage.IInAppMessageApi.GetAllInAppMessages(string appName, string languageId)
            {
                // Explicit interface implementation with the same body; calls made through
                // IInAppMessageApi land here.
                var arguments = new object[] { appName, languageId };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetAllInAppMessages", new Type[] { typeof(String), typeof(String) });
                return (Task<HttpResponseMessage>)func(Client, arguments);
            }
        }
    }
}
#pragma warning restore
