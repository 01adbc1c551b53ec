using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torvitec.Core;
using MvvmCross;
using Plugin.DeviceInfo.Abstractions;
using static Xamarin.Essentials.Permissions;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    /// <summary>
    /// Attribute to simplify the connection between PermissionSet and BasePermission and rationales
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    internal class RequiresPermissionAttribute : Attribute
    {
        /// <summary>
        /// BasePermission that should lead to the string resource
        /// This permission needs to have a constructors with no arguments
        /// </summary>
        public BasePermission Permission { get; }

        /// <summary>
        /// String Resource that will be shown to the User
        /// </summary>
        public string Rationale { get; }

        /// <summary>
        /// Platform attribute defines on which <see cref="Platform"/> the rationale should be shown and the permission requested
        /// </summary>
        public IReadOnlyList<Platform> OnlyOn { get; }

        /// <summary>
        /// Minimum OS-Version starting from the os should show this permission
        /// </summary>
        public int MinVersion { get; }

        /// <summary>
        /// Maximum OS-Version ending to the os should show this permission
        /// </summary>
        public int MaxVersion { get; }

        /// <summary>
        /// Attribute to simplify the connection between PermissionSet and BasePermission and rationales
        /// with additional platform and version specifications
        /// </summary>
        /// <param name="permission">The BasePermission inside this attribute which should be requested on given constrains</param>
        /// <param name="rationale">String resource shown to user that explains why this permission is required</param>
        /// <param name="onlyOn">Platform array should be null when the permission should be requested on all Platforms, array with 
        /// <see cref="Platform"/> elements when the permission should only be requested by the listed platforms</param>
        /// <param name="minVersion">Minimum OS-Version starting from the os should show this permission</param>
        /// <param name="maxVersion">Maximum OS-Version ending to the os should show this permission</param>
        public RequiresPermissionAttribute(Type permission, string rationale, Platform[] onlyOn = null, int minVersion = int.MinValue, int maxVersion = int.MaxValue)
        {
            Guard.That<ArgumentException>(typeof(BasePermission) != permission.BaseType, "The requirement of an unknown permission is not allowed");
            Guard.NotNull(rationale, nameof(rationale));
            Permission = GetPermissionFromType(permission);
            Rationale = rationale;
            MinVersion = minVersion;
            MaxVersion = maxVersion;
            if (onlyOn != null)
            {
                // The array is copied so later changes to the caller's array do not affect the
                // attribute.
                OnlyOn = new ReadOnlyCollection<Platform>(onlyOn.ToList());
            }
        }

        /// <summary>
        /// Attribute to simplify the connection between PermissionSet and BasePermission and rationales
        /// with additional platform and version specifications
        /// </summary>
        /// <param name="permission">The BasePermission inside this attribute which should be requested on given constrains</param>
        /// <param name="rationale">String resource shown to user that explains why this permission is required</param>
        /// <param name="onlyOn">Signalizes that the given permission is only requested by the specified platform
        /// onlyOn and multiple RequiresPermission Attributes are used for different rationals per platform</param>
        /// <param name="minVersion">Minimum OS-Version starting from the os should show this permission</param>
        /// <param name="maxVersion">Maximum OS-Version ending to the os should show this permission</param>
        public RequiresPermissionAttribute(Type permission, string rationale, Platform onlyOn, int minVersion = int.MinValue, int maxVersion = int.MaxValue)
            : this(permission, rationale, new Platform[] { onlyOn }, minVersion, maxVersion)
        {
        }

        //workaround because you cannot use typeof(...) to get a BasePermission in a constructor,
        //typeof(...).GetConstructor().Invoke() would also be possible but that would result in a MissingMethodException
        //when the BasePermission has no constructor with no arguments
        private BasePermission GetPermissionFromType(Type permission)
        {
            Guard.That<ArgumentException>(typeof(BasePermission) != permission.BaseType, "The given type is has wrong BaseType");

            // Matches on the type's simple name, so only the listed types are supported; anything
            // else throws ArgumentException. The two interface cases are resolved from the IoC
            // container, so they must be registered before the attribute is read.
            switch (permission.Name)
            {
                case nameof(LocationAlways):
                    return new LocationAlways();

                case nameof(Camera):
                    return new Camera();

                case nameof(ContactsRead):
                    return new ContactsRead();

                case nameof(LocationWhenInUse):
                    return new LocationWhenInUse();

                case nameof(IBackgroundLocationPermission):
                    return (BasePermission)Mvx.IoCProvider.Resolve<IBackgroundLocationPermission>();

                case nameof(IBluetoothPermission):
                    return (BasePermission)Mvx.IoCProvider.Resolve<IBluetoothPermission>();

                default:
                    throw new ArgumentException();
            }
        }
    }
}
