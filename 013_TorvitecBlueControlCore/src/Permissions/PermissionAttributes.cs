using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Torvitec.BlueControl.Core.Permissions
{
    /// <summary>
    /// Indicates the required <see cref="Plugin.Permissions.Abstractions.Permission"/> to perform the action supplemented by this attribute.
    /// Can also be used to restrict the action to a set of <see cref="Platform"/>s.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    class RequiresPermissionAttribute : Attribute
    {
        /// <summary>
        /// Never Unknown; the constructor rejects that value.
        /// </summary>
        public Permission Permission { get; }

        public string Rationale { get; }

        /// <summary>
        /// A null value means the permission applies on every platform, and a non-null value is a
        /// copy of the array passed in.
        /// </summary>
        public IReadOnlyList<Platform> OnlyOn { get; }

        /// <param name="permission">The required permission (not <see cref="Permission.Unknown"/>).</param>
        /// <param name="rationale">Reason why the permission is required.</param>
        /// <param name="onlyOn">Optionally, a list of platforms for which the permission is requested. Leave <c>null</c> to request it on all platforms.</param>
        /// <exception cref="ArgumentException"><paramref name="permission"/> is <see cref="Permission.Unknown"/>.</exception>
        /// <exception cref="ArgumentNullException">Any of <paramref name="rationale"/> is <c>null</c>.</exception>
        public RequiresPermissionAttribute(Permission permission, string rationale, Platform[] onlyOn = null)
        {
            Guard.That<ArgumentException>(
                permission != Permission.Unknown,
                "The requirement of an unknown permission is not allowed");
            // Only the rationale is checked for null; onlyOn may be null.
            Guard.NotNull(rationale, nameof(rationale));

            Permission = permission;
            Rationale = rationale;
            if (onlyOn != null)
            {
                // The array is copied, so changing the caller's array afterwards does not change
                // the restriction.
                OnlyOn = onlyOn.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// This is a shortcut for a requirement that applies on a single platform.
        /// </summary>
        public RequiresPermissionAttribute(Permission permission, string rationale, Platform onlyOn)
            : this(permission, rationale, new[] { onlyOn })
        {
        }
    }

    /// <summary>
    /// Indicates introduction texts to use in app rationales that document specific permission sets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    class IntroductionAttribute : Attribute
    {
        /// <summary>
        /// This text is later looked up through the language binder, so it is a translation key
        /// rather than the text shown to the user.
        /// </summary>
        public string RationaleIntroduction { get; }

        public IntroductionAttribute(string rationaleIntroduction)
        {
            Guard.NotNull(rationaleIntroduction, nameof(rationaleIntroduction));

            RationaleIntroduction = rationaleIntroduction;
        }
    }
}
