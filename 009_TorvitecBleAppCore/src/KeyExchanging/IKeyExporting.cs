namespace Torvitec.BleApp.Core.KeyExchanging
{
    using System.Threading.Tasks;

    using Torvitec.App.Core.Interfaces;

    using SAL.BlueConnect.API.Keys;

    /// <summary>
    /// Turns an appliance key and a chosen name into a KeyChainExchangePayload. The export is
    /// asynchronous, so callers must await it before passing the payload on.
    /// </summary>
    public interface IKeyExporting
    {
        /// <summary>
        /// Generate a <see cref="KeyChainExchangePayload"/> for an given appliance, key and a key name.
        /// </summary>
        /// <param name="appliance">The  <see cref="IAppliance"/> for the key.</param>
        /// <param name="key">The <see cref="AuthenticationKey"/> to export.</param>
        /// <param name="keyName">the name for the key</param>
        /// <returns><see cref="KeyChainExchangePayload"/></returns>
        Task<KeyChainExchangePayload> Export(IAppliance appliance, AuthenticationKey key, string keyName);
    }
}
