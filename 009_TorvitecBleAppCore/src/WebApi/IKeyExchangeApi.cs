using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BleApp.Core.KeyExchanging;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Refit;

namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Key sharing over the backend: a key is stored under a share token and retrieved once by it.
    /// Retrieval answers 200 with the key, 201 with a <see cref="KeyPasswordSecuredResponse"/> when
    /// a second factor secures the key, 204 once it was retrieved, 423 when its time ran out and 404
    /// for a deleted or unknown token.
    /// </summary>
    [Headers("Content-Type: application/json")]
    public interface IKeyExchangeApi
    {
        [Delete("/keyexchange/{token}/force")]
        Task<HttpResponseMessage> ForcefullyDeleteKeyForShareToken(string token, CancellationToken cancellationToken = default);

        [Delete("/keyexchange/{token}")]
        Task<HttpResponseMessage> DeleteKeyForShareToken(string token, CancellationToken cancellationToken = default);

        [Get("/keyexchange/{token}?lang={language}")]
        Task<HttpResponseMessage> RetrieveKeyForShareToken(string token, string language, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends the password of a secured key again.
        /// </summary>
        [Post("/keyexchange/{token}/resend?lang={language}")]
        Task<HttpResponseMessage> ResendPasswordForShareToken(string token, string language, CancellationToken cancellationToken = default);

        [Get("/keyexchange/{token}/secured")]
        Task<HttpResponseMessage> RetrieveKeyForShareTokenWithPassword(string token, [Header("X-Key-Password")] string pw, CancellationToken cancellationToken = default);

        [Post("/keyexchange")]
        Task<Response<ShareToken>> ExchangeKeyForShareToken([Body] KeyChainExchangePayload payload, CancellationToken cancellationToken = default);

        /// <summary>
        /// sendType is "SMS" or "E-MAIL"; the server sends the key's password to contact that way.
        /// </summary>
        [Post("/keyexchange/2fa/{sendType}?contact={contact}")]
        Task<Response<ShareToken>> ExchangeKeyForShareTokenWith2Fa(string sendType, string contact, [Body] KeyChainExchangePayload payload, CancellationToken cancellationToken = default);
    }
}
