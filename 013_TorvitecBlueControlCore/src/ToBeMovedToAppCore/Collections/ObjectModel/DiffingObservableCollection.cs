using System;
using System.Collections.Generic;
using System.Linq;

using Torvitec.Core;

using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel
{
    public class DiffingObservableCollection<T>
        : MvxObservableCollection<T>
    {
        public const int DefaultReplaceAllThreshold = 5;

        /// <summary>
        /// Apply changes according to the current or custom diff threshold (see #ReplaceAllThreshold).
        /// </summary>
        /// <param name="changes">The list of changed items.</param>
        public void ApplyChanges( IReadOnlyList<T> changes )
        {
            Guard.NotNull( changes, nameof( changes ) );

            // With the default threshold of 5, going from 3 items to 10 differs by 7 and replaces
            // everything, while 3 to 8 differs by 5 and is patched in place.
            if ( Math.Abs( Count - changes.Count ) > ReplaceAllThreshold )
            {
                ReplaceWith( changes );
            }
            else
            {
                PatchWith( changes );
            }
        }

        private void PatchWith( IReadOnlyList<T> changes )
        {
            // Removal runs backwards so RemoveAt does not shift the indices still to be visited.
            for ( var i = Count - 1; i >= 0; i-- )
            {
                // Membership uses the item's Equals, so value-equal items such as titles count as
                // the same entry.
                if ( !changes.Contains( this[i] ) )
                {
                    RemoveAt( i );
                }
            }

            // Missing items are inserted at their index in changes; items already present are
            // never moved, so patching keeps the current order of survivors.
            for ( int i = 0; i < changes.Count; i++ )
            {
                var item = changes[i];

                if ( !Contains( item ) )
                {
                    Insert( i, item );
                }
            }
        }

        /// <summary>
        /// If the count difference exceeds the threshold, items are completely replaced.
        /// </summary>
        public uint ReplaceAllThreshold { get; set; } = DefaultReplaceAllThreshold;
    }
}
