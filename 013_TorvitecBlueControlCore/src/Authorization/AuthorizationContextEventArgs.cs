/*
 * Event data carrying the authorization context that changed; a null context is rejected through
 * Guard.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Authorization
{
	public class AuthorizationContextEventArgs : EventArgs
	{
		public IAuthorizationContext Context { get; }

		public AuthorizationContextEventArgs(IAuthorizationContext context)
		{
			Guard.NotNull(context, nameof(context));

			Context = context;
		}
	}
}
