namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.KeyExchanging;
    using Torvitec.BleApp.Core.Models;
    using Torvitec.BleApp.Core.Models.ApiRequests;

    using SAL.BlueConnect.API.Keys;

    using System;
    using System.Net;
    using System.Threading.Tasks;

    /// <summary>
    /// Shares keys between users through tokens held by the backend. A string from
    /// CreateShareTokenForKeyAsync may be an error token, so it does not prove success.
    /// FetchKeyForShareTokenAsync returns null for an invalid token or password. Password and force
    /// apply only to device QR codes, and force is meant for a second attempt only. The status-code
    /// handler can react to a code such as 412, and a code it returns overrides the result.
    /// ImportKeyAsync returns null for an invalid payload. InvalidateShareTokenAsync frees a used
    /// token's key so it can be shared again. DeleteShareTokensForKeyAsync removes every token of
    /// the key.
    /// </summary>
    public interface IKeyExchangeService
    {
        /// <summary>
        /// Create a share-token for a given key.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance" /> for the key.</param>
        /// <param name="key">The key to be shared.</param>
        /// <param name="keyName">The name of the key.</param>
        /// <param name="twoFactorConfiguration">Contains a nullable configuration used for sharing via 2FA, specifying the channel and optionally a mobile number.</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <returns>
        /// The created token or an error token.
        /// </returns>
        Task<string> CreateShareTokenForKeyAsync(IAppliance appliance, AuthenticationKey key, string keyName, System.Threading.CancellationToken cancellationToken = default, TwoFactorAuthenticationConfiguration twoFactorConfiguration = null);

        /// <summary>
        /// Fetch a key for a given share-token.
        /// </summary>
        /// <param name="shareToken">the token to fetch the key.</param>
        /// <param name="password">only for DeviceQR-codes. Use this parameter only, if you scan a Device QR-Code.</param>
        /// <param name="force">only for DeviceQR-codes. Don't use this parameter at the first try. If you need to do a second try to scan a DeviceQR-code, use this parameter with true.</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <param name="httpStatusCodeHandler">optional. The function is used on the one hand to react on a certain HTTP return code. For example 412 to show a hint to the user. On the other hand returning a custom <see cref="HttpStatusCode"/> overrides the result of the operation.</param>
        /// <returns>
        /// A <see cref="KeyFetchPayloadContainer"/> if the token and the password are valid.
        /// <c>null</c> if the token or the password are invalid.
        /// </returns>
        Task<KeyFetchPayloadContainer> FetchKeyForShareTokenAsync(string shareToken, string password = null, bool force = false, System.Threading.CancellationToken cancellationToken = default, Action<HttpStatusCode> httpStatusCodeHandler = null);

        /// <summary>
        /// Use the given payload to import the contained key into the user's account
        /// </summary>
        /// <param name="keyPayload">The <see cref="KeyChainExchangePayload"/> holding the key and its information</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <returns>
        /// An <see cref="ImportedKey"/> if the passed <see cref="KeyChainExchangePayload"/> was valid, otherwise
        /// <see langword="null"/>
        /// </returns>
        Task<ImportedKey> ImportKeyAsync(KeyChainExchangePayload keyPayload, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Delete all share tokens for a certain key of an appliance.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance" /> for the key.</param>
        /// <param name="key">The key, which should be removed from the service.</param>
        Task DeleteShareTokensForKeyAsync(IAppliance appliance, AuthenticationKey key);

        /// <summary>
        /// Invalidates a given token (which has been used previously), so the key can be shared again with
        /// a new token.
        /// </summary>
        /// <param name="token">The token, which was previously used to fetch a key.</param>
        Task InvalidateShareTokenAsync(string token);
    }
}
