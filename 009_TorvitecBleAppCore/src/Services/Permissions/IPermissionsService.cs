/*
 * Works on PermissionSet groups rather than single permissions. It can list the BasePermission
 * objects behind a set, check whether a set is granted, and ensure a set is granted
 * asynchronously. It also exposes a PermissionsChanged event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Xamarin.Essentials.Permissions;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    public interface IPermissionsService
    {
        event EventHandler PermissionsChanged;

        IEnumerable<BasePermission> PermissionsInSet(PermissionSet permissions);

        Task<bool> EnsureHasPermissionsAsync(PermissionSet permissions);

        Task<bool> IsPermissionGranted(PermissionSet permission);
    }
}
