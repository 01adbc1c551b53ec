/*
 * Groups platform permissions into PermissionSet values, ensures and checks them asynchronously,
 * and raises PermissionsChanged.
 */
using Plugin.Permissions.Abstractions;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Permissions
{
	public interface IPermissionsService
	{
		event EventHandler PermissionsChanged;

		/// <summary>
		/// Returns the individual Permission values that make up one set.
		/// </summary>
		IEnumerable<Permission> PermissionsInSet(PermissionSet permissions);

		Task<bool> EnsureHasPermissionsAsync(PermissionSet permissions);

		Task<bool> IsPermissionGranted(PermissionSet permission);
	}
}
