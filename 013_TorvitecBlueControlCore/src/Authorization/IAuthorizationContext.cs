/*
 * A disposable set of granted entitlements: a permission is queried synchronously, while granting
 * and revoking a permission run asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Authorization
{
    public interface IAuthorizationContext : IDisposable
    {
        bool IsGranted(IAuthorizationEntitlement permission);

        Task Grant(IAuthorizationEntitlement permission);
        Task Revoke(IAuthorizationEntitlement permission);
    }
}
