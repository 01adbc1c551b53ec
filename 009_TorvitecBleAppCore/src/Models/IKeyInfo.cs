/*
 * Identity of a key for an appliance, with a name that can be changed; key infos can be compared
 * for equality with each other.
 */
using System;

namespace Torvitec.BleApp.Core.Models
{
    public interface IKeyInfo : IEquatable<IKeyInfo>
    {
        Guid Id { get; }

        Guid KeyId { get; }

        Guid ApplianceId { get; }

        KeyName Name { get; set; }
    }
}
