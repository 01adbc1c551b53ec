/*
 * A read-only list of authentication keys that also answers questions about them. For the whole
 * list it gives the user access level, whether there is root access, and whether the primary and
 * secondary root keys are present. For each key it gives the access level, whether the key is
 * valid now, its validity span, whether that span is unlimited, and whether the key counts against
 * the contingent. It also builds a display summary for a key, using a name lookup the caller
 * passes in.
 */
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Models
{
    public interface IKeyCollection : IReadOnlyList<AuthenticationKey>
    {
        bool HasRootAccess { get; }

        UserAccessLevel UserAccessLevel { get; }

        UserAccessLevel GetAccessLevelFromKey(AuthenticationKey key);

        string GetUserAccessLevelSummary();

        bool IsCurrentlyValid(AuthenticationKey key);

        /// <summary>
        /// Uses the Try pattern: check the returned bool before using span.
        /// </summary>
        bool TryGetValiditySpanForKey(AuthenticationKey key, out DateTimeSpan span);

        bool IsUnlimitedValiditySpan(DateTimeSpan span);

        KeySummary GetKeySummary(AuthenticationKey key, Func<AuthenticationKey, string> getKeyName);

        bool IsAffectingContingent(AuthenticationKey key);

        bool HasPrimaryRootKey { get; }

        bool HasSecondaryRootKey { get; }
    }
}
