/*
 * Exception listing the MAUI permissions that are missing, exposed as a read-only collection. All
 * three constructors route the list through SetMissingPermissions, the only place the property is
 * set.
 */
using Torvitec.Core;
using static Microsoft.Maui.ApplicationModel.Permissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class MissingPermissionsException : Exception
    {
        public IReadOnlyCollection<BasePermission> MissingPermissions { get; private set; }

        public MissingPermissionsException(IEnumerable<BasePermission> missingPermissions)
        {
            SetMissingPermissions(missingPermissions);
        }

        public MissingPermissionsException(string message, IEnumerable<BasePermission> missingPermissions) : base(message)
        {
            SetMissingPermissions(missingPermissions);
        }

        public MissingPermissionsException(string message, IEnumerable<BasePermission> missingPermissions, Exception innerException) : base(message, innerException)
        {
            SetMissingPermissions(missingPermissions);
        }

        private void SetMissingPermissions(IEnumerable<BasePermission> missingPermissions)
        {
            Guard.NotNull(missingPermissions, nameof(missingPermissions));
            // Copies the sequence into a new list before wrapping it. The sequence is therefore
            // enumerated once, here, and later changes to the caller's collection do not show in
            // MissingPermissions.
            MissingPermissions = new ReadOnlyCollection<BasePermission>(new List<BasePermission>(missingPermissions));
        }
    }
}
