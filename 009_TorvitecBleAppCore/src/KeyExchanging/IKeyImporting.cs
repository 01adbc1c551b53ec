/*
 * Turns a key-chain exchange payload into an imported key, asynchronously.
 */
using Torvitec.BleApp.Core.Models;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.KeyExchanging
{
    public interface IKeyImporting
    {
        Task<ImportedKey> Import(KeyChainExchangePayload payload);
    }
}
