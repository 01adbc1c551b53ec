/*
 * Captures a one-time snapshot of permission statuses and indexes it both ways: by status to the
 * permissions holding it, and by permission to its status. ForPermissions is the only way to build
 * one; it awaits CheckStatusAsync for each permission in turn, folds Unknown into Denied and hands
 * both dictionaries to the private constructor. AreAllGranted holds when no status group exists or
 * the single group is Granted, so two permissions reporting Granted and Denied produce two groups
 * and yield false. The snapshot never refreshes; callers run ForPermissions again to see changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    /// <inheritdoc />
    public class PermissionStatusCollection
    {
        /// <summary>
        /// Shared zero-length result for statuses with no permissions, so ForStatus never returns
        /// null and allocates nothing on a miss.
        /// </summary>
        private static readonly IReadOnlyList<BasePermission> Empty = new ReadOnlyCollection<BasePermission>(new List<BasePermission>(0));
        /// <summary>
        /// Holds only statuses that actually occurred; a key is never present with an empty list,
        /// which AreAllGranted relies on when it counts keys.
        /// </summary>
        private Dictionary<PermissionStatus, List<BasePermission>> _permissionLookup;
        private Dictionary<BasePermission, PermissionStatus> _statusLookup;

        private PermissionStatusCollection(Dictionary<PermissionStatus, List<BasePermission>> permissionLookup, Dictionary<BasePermission, PermissionStatus> statusLookup)
        {
            _permissionLookup = permissionLookup;
            _statusLookup = statusLookup;
        }

        /// <inheritdoc />
        public IReadOnlyList<BasePermission> Granted => ForStatus(PermissionStatus.Granted);
        /// <inheritdoc />
        public IReadOnlyList<BasePermission> Denied => ForStatus(PermissionStatus.Denied);
        /// <inheritdoc />
        public IReadOnlyList<BasePermission> Restricted => ForStatus(PermissionStatus.Restricted);
        /// <inheritdoc />
        public IReadOnlyList<BasePermission> Disabled => ForStatus(PermissionStatus.Disabled);

        /// <inheritdoc />
        public bool AreAllGranted => _permissionLookup.Count == 0 || (_permissionLookup.Count == 1 && _permissionLookup.First().Key == PermissionStatus.Granted);


        /// <inheritdoc />
        public PermissionStatus StatusFor(BasePermission permission)
        {
            if (_statusLookup.TryGetValue(permission, out PermissionStatus status))
            {
                return status;
            }

            // Reached only for permissions absent from the snapshot, since building it maps every
            // checked Unknown to Denied.
            return PermissionStatus.Unknown;
        }

        /// <inheritdoc />
        public IReadOnlyList<BasePermission> ForStatus(PermissionStatus status)
        {
            if (_permissionLookup.TryGetValue(status, out List<BasePermission> permissions))
            {
                // Returns the internal list itself, not a copy; callers see it only through the
                // read-only interface.
                return permissions;
            }

            return Empty;
        }

        public static async Task<PermissionStatusCollection> ForPermissions(IEnumerable<BasePermission> permissions)
        {
            Guard.NotNull(permissions, nameof(permissions));

            var permissionLookup = new Dictionary<PermissionStatus, List<BasePermission>>();
            var statusLookup = new Dictionary<BasePermission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                var status = await permission.CheckStatusAsync().ConfigureAwait(false);
                // Treating Unknown as Denied puts such permissions on the path that requests them
                // again.
                if (status == PermissionStatus.Unknown)
                {
                    status = PermissionStatus.Denied;
                }

                if (!permissionLookup.ContainsKey(status))
                {
                    permissionLookup[status] = new List<BasePermission>();
                }

                // If the same permission key appears twice in the input, the list holds it twice
                // while statusLookup keeps the last status.
                permissionLookup[status].Add(permission);
                statusLookup[permission] = status;
            }

            return new PermissionStatusCollection(permissionLookup, statusLookup);
        }
    }
}
