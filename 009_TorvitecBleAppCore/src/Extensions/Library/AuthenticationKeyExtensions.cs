/*
 * Checks whether an authentication key is valid at the current local time taken from
 * DateTimeReference.Now.
 */
using Torvitec.App.Core.Calendar;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Extensions.Library
{
    public static class AuthenticationKeyExtensions
    {
        public static bool IsValidNow(this AuthenticationKey key)
        {
            return key.IsValid(DateTimeReference.Now.LocalDateTime);
        }
    }
}
