/*
 * Immutable description of a menu value change: the snapshot of values before the change, the set
 * of changed menu indexes, the origin menu index, and a restore point for undoing it. Every
 * argument is null-checked in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class MenuValuesChangedEventArgs : EventArgs
    {
        public MenuValuesChangedEventArgs(IMenuValuesSnapshot originalSnapshot,
                                          IEnumerable<MenuIndex> changedMenuIndexes,
                                          MenuIndex originMenuIndex,
                                          IRestorePoint restorePoint)
        {
            Guard.ItemsNotNull<MenuValue>(originalSnapshot, nameof(originalSnapshot));
            changedMenuIndexes = Guard.ItemsNotNull(changedMenuIndexes, nameof(changedMenuIndexes));
            Guard.NotNull(originMenuIndex, nameof(originMenuIndex));
            Guard.NotNull(restorePoint, nameof(restorePoint));

            OriginalSnapshot = originalSnapshot;
            // Copying into an immutable hash set drops duplicates and detaches the set from the
            // caller's sequence, so indexes 3, 3, 5 become a set of two. HasChanges is computed
            // once from that set and is false only for an empty input.
            ChangedMenuIndexes = changedMenuIndexes.ToImmutableHashSet();

            HasChanges = ChangedMenuIndexes.Any();

            OriginMenuIndex = originMenuIndex;

            RestorePoint = restorePoint;
        }

        public IMenuValuesSnapshot OriginalSnapshot { get; }

        public IImmutableSet<MenuIndex> ChangedMenuIndexes { get; }

        public Boolean HasChanges { get; }

        public MenuIndex OriginMenuIndex { get; }

        public IRestorePoint RestorePoint { get; }
    }
}
