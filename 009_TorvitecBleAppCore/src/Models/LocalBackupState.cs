using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Represents the local backup state for an appliance with the given id.
    /// </summary>
    public class LocalBackupState : ILocalBackupState
    {
        /// <summary>
        /// Returns the id of the appliance.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Gets or sets the remote timestamp of the last successful backup disposal.
        /// </summary>
        public int? RemoteTimestamp { get; set; }

        /// <summary>
        /// Returns whether the backup has been requested.
        /// </summary>
        public bool BackupRequested { get; set; }

        /// <summary>
        /// Initializes members.
        /// </summary>
        /// <param name="rowID">The id of the appliance.</param>
        /// <param name="remoteTimestamp">The remote timestamp of the last successful backup disposal.</param>
        public LocalBackupState(Guid rowID, int? remoteTimestamp = null)
        {
            // rowID becomes the appliance Id. RemoteTimestamp stays null unless given, and
            // BackupRequested starts false.
            this.Id = rowID;
            this.RemoteTimestamp = remoteTimestamp;
        }
    }
}
