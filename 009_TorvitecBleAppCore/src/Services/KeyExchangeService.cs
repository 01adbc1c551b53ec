/*
 * Turns an appliance key into a remote share token, fetches and imports keys by token, and
 * invalidates tokens on the key exchange web API. CreateShareTokenForKeyAsync exports the key
 * through a DefaultKeyExporter built per call, posts the payload with or without two-factor
 * settings and returns the token. FetchKeyForShareTokenAsync picks one of three retrieval
 * endpoints and chooses the payload type from the status code; ImportKeyAsync hands a fetched
 * payload to a DefaultKeyImporter. DeleteShareTokensForKeyAsync walks the persisted shared-key
 * records, forcibly deletes each matching registered token remotely and stores its new
 * InvalidatedByAction state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using Refit;
using SAL.BlueConnect.API.Keys;
using SAL.DynamicStorage;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.System.Net.Http;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.KeyExchanging;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BleApp.Core.Services
{
    /// <inheritdoc cref="IKeyExchangeService"/>
    public class KeyExchangeService : IKeyExchangeService
    {
        /// <summary>
        /// Persisted shared-key records; DeleteShareTokensForKeyAsync reads all of them and writes
        /// back each record whose token it invalidated.
        /// </summary>
        private readonly IDynamicStorageManager<PersistableSharedKeyInformation> _sharedKeyInfoStorage;
        private readonly IApiProviderService _apiProvider;
        /// <summary>
        /// Used to construct a fresh exporter or importer on each call, so their dependencies are
        /// resolved at that moment.
        /// </summary>
        private readonly IMvxIoCProvider _iocProvider;
        private readonly ILogger _logger;
        private readonly ILanguageInfo _languageInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyExchangeService"/> class.
        /// </summary>
        public KeyExchangeService(IDynamicStorageManager<PersistableSharedKeyInformation> sharedKeyInfoStorage, IApiProviderService apiProvider,
            IMvxIoCProvider iocProvider, ILogger logger, ILanguageInfo languageInfo)
        {
            Guard.NotNull(sharedKeyInfoStorage, nameof(sharedKeyInfoStorage));
            Guard.NotNull(apiProvider, nameof(apiProvider));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(languageInfo, nameof(languageInfo));

            _sharedKeyInfoStorage = sharedKeyInfoStorage;
            _apiProvider = apiProvider;
            _iocProvider = iocProvider;
            _languageInfo = languageInfo;
            _logger = logger;
        }

        /// <inheritdoc/>
        public async Task<string> CreateShareTokenForKeyAsync(IAppliance appliance, AuthenticationKey key, string keyName,
            CancellationToken cancellationToken = default, TwoFactorAuthenticationConfiguration? twoFactorConfiguration = null)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));
            Guard.NotNull(keyName, nameof(keyName));

            IKeyExchangeApi api = _apiProvider.GetKeyExchangeApi();

            // NOTE: Pass cancellationToken to async operation preventing factory-created instance from being oustide the cancellation's
            // initiation scope.
            KeyChainExchangePayload exchangePayload = await _iocProvider.IoCConstruct<DefaultKeyExporter>()
                .Export(appliance, key, keyName).ConfigureAwait(false);

            // Only ApiException is translated here; the KeyExchangeException thrown inside the try
            // passes through unchanged.
            try
            {
                Response<ShareToken> response;

                // With two-factor settings, the send type is mapped to its API string by
                // ParameterForSendType and sent together with the contact.
                if (twoFactorConfiguration != null)
                {
                    response = await api
                        .ExchangeKeyForShareTokenWith2Fa(ParameterForSendType(twoFactorConfiguration.SendType), twoFactorConfiguration.Contact, exchangePayload, cancellationToken)
                        .ConfigureAwait(false);
                } else  {
                    response = await api
                        .ExchangeKeyForShareToken(exchangePayload, cancellationToken)
                        .ConfigureAwait(false);
                }

                // The null-conditional chain treats a null response, a null Success body and a
                // blank token all as a failed exchange, reported with the same message as an API
                // failure.
                if (string.IsNullOrWhiteSpace(response?.Success?.Token))
                {
                    throw new KeyExchangeException(Strings.ApplinkCreateEmptysharetoken);
                }

                // Response and Success are non-null here because the check above would have thrown
                // otherwise.
                return response.Success.Token;
            }
            catch (ApiException ex)
            {
                throw new KeyExchangeException(Strings.ApplinkCreateEmptysharetoken, ex);
            }
        }

        /// <summary>
        /// Any kind other than Sms, including undefined enum values, falls back to "E-MAIL"; for
        /// example Sms gives "SMS" and Email gives "E-MAIL".
        /// </summary>
        private string ParameterForSendType(TwoFactorReceiverKind sendType) => sendType switch
        {
            TwoFactorReceiverKind.Sms => "SMS",
            TwoFactorReceiverKind.Email => "E-MAIL",
            _ => "E-MAIL"
        };

        /// <inheritdoc/>
        /// NOTE: Error handling for password-secured keys is not finalized yet.
        /// We throw an <see cref="ApiException"/> as given by the API and leave the exception catching to the caller.
        public async Task<KeyFetchPayloadContainer> FetchKeyForShareTokenAsync(string shareToken, string? password = null, bool force = false,
            CancellationToken cancellationToken = default, Action<HttpStatusCode>? httpStatusCodeHandler = null)
        {
            Guard.NotNull(shareToken, nameof(shareToken));

            _logger.LogDebug("Trying to fetch key for share token…");

            HttpResponseMessage responseMessage;

            IKeyExchangeApi keyExchangeApi = _apiProvider.GetKeyExchangeApi();

            try
            {
                // A null or empty password selects the token-only endpoints; force then chooses
                // the resend-password call instead of the plain retrieval.
                if (password.IsNullOrEmpty())
                {
                    string lang = _languageInfo.CurrentCulture;
                    responseMessage = force
                        ? await keyExchangeApi.ResendPasswordForShareToken(shareToken, lang, cancellationToken)
                            .ConfigureAwait(false)
                        : await keyExchangeApi.RetrieveKeyForShareToken(shareToken, lang, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    responseMessage = await keyExchangeApi.RetrieveKeyForShareTokenWithPassword(shareToken, password, cancellationToken)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the chosen endpoint is wrapped, with the original kept as the
                // inner exception.
                throw new KeyExchangeException($"Failed to load the key for token {shareToken} from server", ex);
            }

            // Cancellation noticed after the call returns an empty payload container instead of
            // throwing, so callers must check the token themselves.
            if (cancellationToken.IsCancellationRequested)
            {
                return new KeyFetchPayloadContainer(new KeyChainExchangePayload());
            }

            // The handler runs before the success check, so it also sees error status codes.
            httpStatusCodeHandler?.Invoke(responseMessage.StatusCode);

            // Response should be 204 for normal keys, 201 for password-secured keys and 200 for OK

            if (!responseMessage.IsSuccessStatusCode)
            {
                // Any non-2xx status ends here; only success codes reach deserialization.
                throw new KeyExchangeException($"Failed to load the key for token {shareToken}: The server returned status code {responseMessage.StatusCode}");
            }

            try
            {
                // 201 Created marks a password-secured key whose body is a
                // KeyPasswordSecuredResponse; any other success code, such as 200, is read as a
                // KeyChainExchangePayload.
                if (responseMessage.StatusCode == HttpStatusCode.Created)
                {
                    return new KeyFetchPayloadContainer(await responseMessage
                        .DeserializeJson<KeyPasswordSecuredResponse>().ConfigureAwait(false));
                }
                else
                {
                    return new KeyFetchPayloadContainer(await responseMessage.DeserializeJson<KeyChainExchangePayload>().ConfigureAwait(false));
                }
            }
            catch (Exception ex)
            {
                // A body that fails to deserialize as the expected type is reported as an unknown
                // format.
                throw new KeyExchangeException($"The server returned the key for token `{shareToken}` in an unknown format.", ex);
            }
        }

        /// <inheritdoc/>
        /// NOTE: In most cases, the caller will want to cancel the operation at non-linear execution points by
        /// himself - e.g. by checking the cancellation token and returning early.
        public async Task<ImportedKey> ImportKeyAsync(KeyChainExchangePayload keyPayload, CancellationToken cancellationToken = default)
        {
            Guard.NotNull(keyPayload, nameof(keyPayload));

            // Cancellation is checked once before the import starts; the importer itself receives
            // no token.
            cancellationToken.ThrowIfCancellationRequested();

            _logger.LogDebug("Trying to import key {0}…", keyPayload.KeyName);

            try
            {
                // NOTE: Pass cancellationToken to async operation preventing factory-created instance from being oustide the cancellation's
                // initiation scope.
                return await _iocProvider.IoCConstruct<DefaultKeyImporter>()
                    .Import(keyPayload).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Import failures of any type are wrapped with the key and appliance names for
                // context.
                throw new KeyExchangeException($"Failed to import key `{keyPayload.KeyName}` for appliance {keyPayload.ApplianceName}", ex);
            }
        }

        /// <inheritdoc/>
        public async Task DeleteShareTokensForKeyAsync(IAppliance appliance, AuthenticationKey key)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));

            PersistableSharedKeyInformation[] persistables = await _sharedKeyInfoStorage.GetAsync().ConfigureAwait(false);

            List<Exception> exceptions = new();
            for (int i = 0; i < persistables.Length; i++)
            {
                PersistableSharedKeyInformation persistable = persistables[i];

                // A record belongs to this key only if both the device id and the key id match.
                if (persistable.DeviceId != appliance.DeviceId || persistable.KeyId != key.Id)
                    continue;

                SharedKeyInformation sharedKeyInfo = persistable.ToInstance();
                // Only Registered tokens are still live; Retrieved, timed-out or already
                // invalidated records are skipped, so repeating the call does not delete twice.
                if (sharedKeyInfo.State != SharingState.Registered)
                    continue;

                try {
                    // force: true selects the forceful delete endpoint instead of the plain one
                    // used by the public InvalidateShareTokenAsync.
                    await InvalidateShareTokenAsync(sharedKeyInfo.ShareToken, force: true).ConfigureAwait(false);

                    // The state changes only after the remote delete succeeded; if it throws, the
                    // record stays Registered and a later call retries it.
                    sharedKeyInfo.State = SharingState.InvalidatedByAction;

                    persistable = PersistableSharedKeyInformation.ForInstance(sharedKeyInfo);
                    // Just this one record is written back, as a single-element array.
                    await _sharedKeyInfoStorage.SetAsync(new[] { persistable }).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Failures are collected so one bad token does not stop the remaining ones
                    // from being invalidated.
                    exceptions.Add(ex);
                }
            }

            // One failure is rethrown as is; two or more are combined into an AggregateException.
            if (exceptions.Count == 1)
            {
                throw exceptions[0];
            }
            else if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <inheritdoc/>
        public Task InvalidateShareTokenAsync(string token)
        {
            // The public overload always uses the non-forceful delete endpoint.
            return InvalidateShareTokenAsync(token, force: false);
        }

        private async Task InvalidateShareTokenAsync(string token, bool force)
        {
            Guard.NotNull(token, nameof(token));

            IKeyExchangeApi api = _apiProvider.GetKeyExchangeApi();

            try
            {
                HttpResponseMessage message = await (force
                    ? api.ForcefullyDeleteKeyForShareToken(token)
                    : api.DeleteKeyForShareToken(token)).ConfigureAwait(false);

                // 404 is accepted as well as 200, so a token already gone on the server counts as
                // deleted and repeated invalidation does not fail.
                if (message.StatusCode != HttpStatusCode.OK && message.StatusCode != HttpStatusCode.NotFound)
                {
                    throw new ApiCallException($"Failed to delete remote key for a share token. Expected successful deletion but remote returned {message.StatusCode}");
                }
            }
            catch (ApiException ex)
            {
                // Only ApiException is wrapped; the ApiCallException thrown for an unexpected
                // status code passes through unchanged.
                throw new ApiCallException("Failed to delete remote key for a share token. The api call failed", ex);
            }
        }
    }
}
