/*
 * Where a backup came from: a device id and name, and a creation time that may be absent.
 */
using System;

namespace Torvitec.BleApp.Core.Models
{
    public interface IBackupOriginInfo
    {
        string DeviceId { get; }

        string DeviceName { get; }

        DateTimeOffset? CreatedAt { get; }
    }
}
