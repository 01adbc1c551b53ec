/*
 * Exposes the current authorization context, plus an event whose arguments carry an authorization
 * context.
 */
using System;

namespace Torvitec.BlueControl.Core.Authorization
{
    public interface IAuthorizationService
    {
        event EventHandler<AuthorizationContextEventArgs> CurrentContextChanged;

        IAuthorizationContext CurrentContext { get; }
    }
}
