/*
 * Immutable snapshot of a remote backup's state, optionally with the id and name of the device
 * that created it and when.
 */
using Torvitec.BleApp.Core.Backup;
using System;

namespace Torvitec.BleApp.Core.Models
{
    public class RemoteBackupState
        : IRemoteBackupState, IBackupOriginInfo
    {
        public BackupState State { get; }
        public string DeviceId { get; }
        public string DeviceName { get; }
        public DateTimeOffset? CreatedAt { get; }

        /// <summary>
        /// DeviceId, DeviceName and CreatedAt stay null when only the state is known.
        /// </summary>
        public RemoteBackupState(BackupState state)
        {
            State = state;
        }

        public RemoteBackupState(BackupState state, string deviceId, string deviceName, DateTimeOffset createdAt)
            : this(state)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
            CreatedAt = createdAt;
        }
    }
}
