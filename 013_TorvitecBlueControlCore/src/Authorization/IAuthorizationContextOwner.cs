/*
 * Two callbacks that take an authorization context: one for a change and one for disposal.
 */
namespace Torvitec.BlueControl.Core.Authorization
{
    public interface IAuthorizationContextOwner
    {
        void NotifyChanged(IAuthorizationContext context);
        void NotifyDisposed(IAuthorizationContext context);
    }
}
