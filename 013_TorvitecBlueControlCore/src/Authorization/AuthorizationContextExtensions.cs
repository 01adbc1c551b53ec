/*
 * Adds AreGranted checks that pass only when every given entitlement is granted on the context.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Authorization
{
	public static class AuthorizationContextExtensions
	{
		public static bool AreGranted(this IAuthorizationContext context, params IAuthorizationEntitlement[] permissions)
		{
			return context.AreGranted((IEnumerable<IAuthorizationEntitlement>)permissions);
		}

		public static bool AreGranted(this IAuthorizationContext context, IEnumerable<IAuthorizationEntitlement> permissions)
		{
			Guard.NotNull(context, nameof(context));
			Guard.NotNull(permissions, nameof(permissions));

			// All stops at the first entitlement that is not granted, and an empty list yields
			// true.
			return permissions.All(context.IsGranted);
		}
	}
}
