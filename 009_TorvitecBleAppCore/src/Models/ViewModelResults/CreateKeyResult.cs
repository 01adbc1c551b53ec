/*
 * Returns the created authentication key from key creation; the key must not be null.
 */
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Models.ViewModelResults
{
    public class CreateKeyResult
    {
        public AuthenticationKey Key { get; }

        public CreateKeyResult(AuthenticationKey key)
        {
            Torvitec.Core.Guard.NotNull(key, nameof(key));
            Key = key;
        }
    }
}
