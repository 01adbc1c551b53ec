/*
 * Checks the current status of a set of platform permissions once and keeps the answers in two
 * lookups: one from each status to the permissions that have it, and one from each permission to
 * its status. The static ForPermissions factory is the only way to build it; it awaits each
 * permission's check in turn and counts an Unknown status as Denied. The properties then read from
 * these snapshots without asking the platform again, so a status that changes later is seen only
 * in a newly built collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.Core;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Torvitec.App.Core.Services.Permissions
{
    public class PermissionStatusCollection
    {
        /// <summary>
        /// Shared result for statuses no permission has, so callers get an empty list rather than
        /// null.
        /// </summary>
        private static readonly IReadOnlyList<BasePermission> Empty = new ReadOnlyCollection<BasePermission>(new List<BasePermission>(0));

        /// <summary>
        /// Holds only statuses that occurred, so its count is the number of distinct statuses
        /// found.
        /// </summary>
        private readonly Dictionary<PermissionStatus, List<BasePermission>> _permissionLookup;
        private readonly Dictionary<BasePermission, PermissionStatus> _statusLookup;

        private PermissionStatusCollection(Dictionary<PermissionStatus, List<BasePermission>> permissionLookup,
                                           Dictionary<BasePermission, PermissionStatus> statusLookup)
        {
            _permissionLookup = permissionLookup;
            _statusLookup = statusLookup;
        }

        public IReadOnlyList<BasePermission> Denied => ForStatus(PermissionStatus.Denied);

        public IReadOnlyList<BasePermission> Restricted => ForStatus(PermissionStatus.Restricted);

        public IReadOnlyList<BasePermission> Disabled => ForStatus(PermissionStatus.Disabled);

        /// <summary>
        /// True when every permission has the single status Granted, or when the collection is
        /// empty.
        /// </summary>
        public bool AreAllGranted => _permissionLookup.Count == 0 || (_permissionLookup.Count == 1 && _permissionLookup.First().Key == PermissionStatus.Granted);

        public PermissionStatus StatusFor(BasePermission permission)
        {
            // A permission outside the checked set gives Unknown, a status never stored here,
            // since checking maps Unknown to Denied.
            return _statusLookup.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown;
        }

        private IReadOnlyList<BasePermission> ForStatus(PermissionStatus status)
        {
            return _permissionLookup.TryGetValue(status, out var permissions) ? permissions : Empty;
        }

        public static async Task<PermissionStatusCollection> ForPermissions(IEnumerable<BasePermission> permissions)
        {
            Guard.NotNull(permissions, nameof(permissions));

            var permissionLookup = new Dictionary<PermissionStatus, List<BasePermission>>();
            var statusLookup = new Dictionary<BasePermission, PermissionStatus>();

            foreach (var permission in permissions)
            {
                // Checks run one after another, not in parallel.
                var status = await permission.CheckStatusAsync().ConfigureAwait(false);
                if (status == PermissionStatus.Unknown)
                {
                    // Stored as Denied, so it shows up in Denied and makes AreAllGranted false.
                    status = PermissionStatus.Denied;
                }

                if (!permissionLookup.TryGetValue(status, out var list))
                {
                    // Example: Camera Granted and Location Denied give two keys with one
                    // permission each.
                    permissionLookup[status] = list = new List<BasePermission>();
                }

                list.Add(permission);
                // A permission passed twice is added to its status list twice but keeps one status
                // entry, the later check's.
                statusLookup[permission] = status;
            }

            return new PermissionStatusCollection(permissionLookup, statusLookup);
        }
    }
}
