using Torvitec.BleApp.Core.KeyExchanging;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Contains a <see cref="KeyPasswordSecuredResponse"/> or a <see cref="KeyChainExchangePayload"/> returned from the server as response to
    /// the fetch key endpoint.
    /// </summary>
    public class KeyFetchPayloadContainer
    {
        /// <summary>
        /// Indicates whether the response is a <see cref="KeyPasswordSecuredResponse"/>.
        /// </summary>
        public bool HasKeyPasswordSecuredResponse => this.KeyPasswordSecuredResponse != null;

        /// <summary>
        /// Returns the <see cref="KeyPasswordSecuredResponse"/> from the fetch key endpoint.
        /// </summary>
        public KeyPasswordSecuredResponse KeyPasswordSecuredResponse { get; }

        /// <summary>
        /// Indicates whether the response is a <see cref="KeyChainExchangePayload"/>.
        /// </summary>
        public bool HasKeyChainExchangePayload => this.KeyChainExchangePayload != null;

        /// <summary>
        /// Returns the <see cref="KeyChainExchangePayload"/> from the fetch key endpoint.
        /// </summary>
        public KeyChainExchangePayload KeyChainExchangePayload { get; }

        /// <summary>
        /// Initializes members to <paramref name="keyPasswordSecuredResponse"/>.
        /// </summary>
        public KeyFetchPayloadContainer(KeyPasswordSecuredResponse keyPasswordSecuredResponse)
        {
            // Each constructor sets exactly one payload and leaves the other null, so exactly one
            // of the Has… flags is true.
            Guard.NotNull(keyPasswordSecuredResponse, nameof(keyPasswordSecuredResponse));
            this.KeyPasswordSecuredResponse = keyPasswordSecuredResponse;
        }

        /// <summary>
        /// Initializes members to <paramref name="keyChainExchangePayload"/>.
        /// </summary>
        public KeyFetchPayloadContainer(KeyChainExchangePayload keyChainExchangePayload)
        {
            // Null is rejected, so HasKeyChainExchangePayload is true for this instance.
            Guard.NotNull(keyChainExchangePayload, nameof(keyChainExchangePayload));
            this.KeyChainExchangePayload = keyChainExchangePayload;
        }
    }
}
