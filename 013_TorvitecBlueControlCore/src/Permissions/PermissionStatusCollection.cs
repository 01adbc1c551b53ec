/*
 * Records the status of a set of permissions, as reported by an IPermissions checker, in two
 * lookups that the async factory ForPermissions builds once. One lookup maps each status to the
 * permissions that have it, and the other maps each permission to its status. After construction
 * nothing changes the lookups. The per-status properties read the first lookup, and StatusFor
 * reads the second.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.Exceptions;
using Torvitec.Core;
using Plugin.Permissions.Abstractions;

namespace Torvitec.BlueControl.Core.Permissions
{
    public class PermissionStatusCollection
    {
        /// <summary>
        /// Shared result for statuses that no permission has, so ForStatus returns an empty list
        /// rather than null.
        /// </summary>
        private static readonly IReadOnlyList<Permission> Empty =
            new ReadOnlyCollection<Permission>(new List<Permission>(capacity: 0));
        
        /// <summary>
        /// Only statuses held by at least one permission become keys, which is why AreAllGranted
        /// can test the key count.
        /// </summary>
        private readonly Dictionary<PermissionStatus, List<Permission>> _permissionLookup;
        private readonly Dictionary<Permission, PermissionStatus> _statusLookup;

        private PermissionStatusCollection(
            Dictionary<PermissionStatus, List<Permission>> permissionLookup,
            Dictionary<Permission, PermissionStatus> statusLookup)
        {
            _permissionLookup = permissionLookup;
            _statusLookup = statusLookup;
        }

        public IReadOnlyList<Permission> Granted => ForStatus(PermissionStatus.Granted);

        public IReadOnlyList<Permission> Denied => ForStatus(PermissionStatus.Denied);

        public IReadOnlyList<Permission> Restricted => ForStatus(PermissionStatus.Restricted);

        public IReadOnlyList<Permission> Disabled => ForStatus(PermissionStatus.Disabled);

        /// <summary>
        /// True when every permission has the single status Granted, or when the collection is
        /// empty.
        /// </summary>
        public bool AreAllGranted => _permissionLookup.Count == 0 ||
                                     (_permissionLookup.Count == 1 &&
                                      _permissionLookup.First().Key == PermissionStatus.Granted);

        public PermissionStatus StatusFor(Permission permission)
        {
            if (_statusLookup.TryGetValue(permission, out var status))
            {
                return status;
            }

            // Permissions outside the checked set report Unknown, while checked ones never do,
            // because ForPermissions stores Unknown as Denied.
            return PermissionStatus.Unknown;
        }

        public IReadOnlyList<Permission> ForStatus(PermissionStatus status)
        {
            if (_permissionLookup.TryGetValue(status, out var permissions))
            {
                return permissions;
            }

            return Empty;
        }

        public static async Task<PermissionStatusCollection> ForPermissions(
            IEnumerable<Permission> permissions,
            IPermissions permissionRequester)
        {
            Guard.NotNull(permissions, nameof(permissions));
            Guard.NotNull(permissionRequester, nameof(permissionRequester));

            var permissionLookup = new Dictionary<PermissionStatus, List<Permission>>();
            var statusLookup = new Dictionary<Permission, PermissionStatus>();

            foreach (var permission in permissions)
            {
                // Statuses are checked one at a time, each awaited before the next is requested.
                var permissionStatus = await permissionRequester.CheckPermissionStatusAsync(permission)
                    .ConfigureAwait(false);

                // Storing Unknown as Denied makes such a permission appear in Denied and keeps
                // AreAllGranted false.
                if (permissionStatus == PermissionStatus.Unknown)
                {
                    permissionStatus = PermissionStatus.Denied;
                }

                if (!permissionLookup.ContainsKey(permissionStatus))
                {
                    permissionLookup[permissionStatus] = new List<Permission>();
                }

                permissionLookup[permissionStatus].Add(permission);
                // A permission passed twice appears twice in its status list, while statusLookup
                // keeps a single entry holding the last status checked.
                statusLookup[permission] = permissionStatus;
            }

            return new PermissionStatusCollection(permissionLookup, statusLookup);
        }
    }
}
