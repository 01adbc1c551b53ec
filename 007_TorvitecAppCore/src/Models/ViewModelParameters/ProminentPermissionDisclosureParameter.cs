/*
 * Holds the list of permission disclosures to show, plus a flag telling whether denied permissions
 * should be requested again. The list must be non-null.
 */
using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.App.Core.Models.ViewModelParameters
{
	public class ProminentPermissionDisclosureParameter
	{
		public IList<ProminentAndroidPermissionDisclosureModel> PermissionRequests { get; }
		public bool RenewDeniedPermissions { get; }

		public ProminentPermissionDisclosureParameter (IList<ProminentAndroidPermissionDisclosureModel> permissionRequests, bool renewDeniedPermissions)
		{
			Guard.NotNull (permissionRequests, nameof (permissionRequests));
			Guard.NotNull (renewDeniedPermissions, nameof (renewDeniedPermissions));

			// Stores the caller's list as is, so it may be empty and later edits to it are seen
			// here.
			PermissionRequests = permissionRequests;
			RenewDeniedPermissions = renewDeniedPermissions;
		}
	}
}
