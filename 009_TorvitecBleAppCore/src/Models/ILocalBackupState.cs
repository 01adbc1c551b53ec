/*
 * Local backup bookkeeping for one id: a remote timestamp that may be missing, and a flag that a
 * backup was requested.
 */
using System;

namespace Torvitec.BleApp.Core.Models
{
    public interface ILocalBackupState
    {
        Guid Id { get; }

        int? RemoteTimestamp { get; set; }

        bool BackupRequested { get; set; }
    }
}
