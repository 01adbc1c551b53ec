using System;
using System.Collections.Generic;
using Torvitec.Core;
using Microsoft.Maui.Devices;
using MvvmCross;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Torvitec.App.Core.Services.Permissions
{
    /// <summary>
    /// One permission of a set with the key of its rationale text; with a platform given, it is
    /// needed only on that platform and there only from MinVersion to MaxVersion of the OS.
    /// </summary>
    public class RequiresPermission
    {
        private readonly Type _permissionType;
        private BasePermission _permission;

        /// <param name="permission">A permission type with a parameterless constructor, or an
        /// interface whose implementation is registered on the IoC provider.</param>
        public RequiresPermission(Type permission, string rationale, string onlyOn = null, int minVersion = int.MinValue, int maxVersion = int.MaxValue)
        {
            Guard.NotNull(permission, nameof(permission));
            Guard.NotNull(rationale, nameof(rationale));

            _permissionType = permission;
            Rationale = rationale;
            OnlyOn = onlyOn == null ? null : new[] { DevicePlatform.Create(onlyOn) };
            MinVersion = minVersion;
            MaxVersion = maxVersion;
        }

        /// <summary>
        /// Created on first use, so registrations made after this object can still supply it.
        /// </summary>
        public BasePermission Permission => _permission ??= _permissionType.IsInterface
            ? (BasePermission)Mvx.IoCProvider.Resolve(_permissionType)
            : (BasePermission)Activator.CreateInstance(_permissionType);

        public string Rationale { get; }

        public IReadOnlyList<DevicePlatform> OnlyOn { get; }

        public int MinVersion { get; }

        public int MaxVersion { get; }
    }
}
