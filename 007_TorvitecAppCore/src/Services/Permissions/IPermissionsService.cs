/*
 * Permission contracts: four single-permission interfaces with the same check-and-request pair
 * returning the platform PermissionStatus, a notifier for permission changes, and a service that
 * expands a permission set into platform permissions, ensures they are granted, checks a single
 * set item and raises PermissionsChanged.
 */
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Torvitec.App.Core.Services.Permissions
{
    public interface ICameraPermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
    }

    public interface IBluetoothPermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
    }

    public interface IBackgroundLocationPermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
    }
    
    public interface IPushNotificationPermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
    }

    public interface IPermissionsChangedNotifier
    {
        void NotifyPermissionsChanged();
    }

    public interface IPermissionsService
    {
        event EventHandler PermissionsChanged;

        /// <summary>
        /// Expands a PermissionSetItem into the platform BasePermission objects it covers.
        /// </summary>
        IEnumerable<Microsoft.Maui.ApplicationModel.Permissions.BasePermission> PermissionsInSet(PermissionSetItem permissions);

        Task<bool> EnsureHasPermissionsAsync(PermissionSetItem permissions);

        /// <summary>
        /// Checks whether the given set item is granted, without the request step implied by
        /// EnsureHasPermissionsAsync.
        /// </summary>
        Task<bool> IsPermissionGranted(PermissionSetItem permission);
    }
}
