/*
 * Keeps an append-only, lock-protected history of menu value changes, marks and removals, each
 * tagged with a ValueOrigin. Entries are never removed: the newest entry for an index wins, and
 * reverse walks from the end answer origin and latest-state questions. A change back to the last
 * untransferred value, or a repeat of a mark still pending transfer, is re-tagged Validated and
 * reported as Reverted. ValidateAll appends Validated copies of the latest entries rather than
 * editing history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Menus.Journaling
{
    public class MenuValueJournal : IEnumerable<IMenuJournalEntry>, ICloneable<MenuValueJournal>
    {
        /// <summary>
        /// Return values for IterateReverse callbacks: true continues to older entries, and false
        /// stops the walk.
        /// </summary>
        private const Boolean KeepIterating = true;
        private const Boolean Break = false;

        /// <summary>
        /// Guarded by locking the list itself; Monitor locks are re-entrant, so Record can call
        /// IterateReverse while it holds the lock.
        /// </summary>
        private readonly List<IMenuJournalEntry> _entries;


        /// <summary>
        /// Seeds the journal with every persisted value, so later lookups of an untouched menu
        /// report Validated.
        /// </summary>
        public static MenuValueJournal For(IMenuLifecycle lifecycle)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));

            var journal = new MenuValueJournal(new List<IMenuJournalEntry>());

            lifecycle.PersistedValues
                     .Each(d => journal.Record(d, ValueOrigin.Validated));

            return journal;
        }

        private MenuValueJournal(IEnumerable<IMenuJournalEntry> entries)
        {
            Guard.NotNull(entries, nameof(entries));

            // Copies the given entries, so a clone owns its own list.
            _entries = new List<IMenuJournalEntry>(entries);
        }


        public MenuChangeResult Record(MenuValue value, ValueOrigin origin)
        {
            return Record(new MenuValueChangeEntry(value, origin));
        }

        public MenuChangeResult Mark(MenuIndex index, ValueOrigin origin)
        {
            return Record(new MenuMarkedEntry(index, origin));
        }

        public MenuChangeResult Mark(MenuValue value, ValueOrigin origin)
        {
            return Record(new MenuValueMarkedEntry(value, origin));
        }

        public MenuChangeResult RecordRemoval(MenuIndex index, ValueOrigin origin)
        {
            return Record(new MenuRemovalEntry(index, origin));
        }

        private MenuChangeResult Record(IMenuJournalEntry entry)
        {
            var result = MenuChangeResult.New;

            // Checking and appending happen under one lock, so no other entry can land between the
            // revert test and Add.
            lock(_entries)
            {
                if(ChangeRevertsPendingChanges(entry))
                {
                    entry = entry.WithOrigin(ValueOrigin.Validated);

                    result = MenuChangeResult.Reverted;
                }

                _entries.Add(entry);

                return result;
            }
        }

        public ValueOrigin OriginOfMenuValue(MenuIndex index)
        {
            // Returns the origin of the newest entry for the index, or the default ValueOrigin if
            // no entry has that index.
            return IterateReverse<ValueOrigin>((change, returner) =>
            {
                if(change.Index != index)
                {
                    return KeepIterating;
                }

                returner(change.Origin);

                return Break;
            });
        }

        public void ValidateAll()
        {
            var visitedChanges = new JournalEntryVisitingStorage();

            // Record appends while this loop holds the lock. The loop counts down from the old
            // end, so the new entries are never visited.
            IterateReverse(change =>
            {
                if(visitedChanges.FirstTimeVisiting(change))
                {
                    Record(change.WithOrigin(ValueOrigin.Validated));
                }

                return KeepIterating;
            });
        }

        public IEnumerable<IMenuJournalEntry> LatestChanges()
        {
            // Yields the newest entry per index plus the newest entry per distinct marked value.
            var visitedChanges = new JournalEntryVisitingStorage();

            var result = new List<IMenuJournalEntry>();

            IterateReverse(change =>
            {
                if(visitedChanges.FirstTimeVisiting(change))
                {
                    result.Add(change);
                }

                return KeepIterating;
            });

            // Entries were collected newest first, so reversing puts them in chronological order.
            result.Reverse();
            return result;
        }

        private void IterateReverse(Func<IMenuJournalEntry, Boolean> iterator)
        {
            lock(_entries)
            {
                for(var i = _entries.Count - 1; i >= 0; i--)
                {
                    var keepIterating = iterator(_entries[i]);

                    if(!keepIterating)
                    {
                        return;
                    }
                }
            }
        }

        private Boolean RevertedToPersistedValue(MenuValueChangeEntry newChange)
        {
            var current = newChange.MenuValue;

            // Finds the newest value change for the same index that ShouldBeTransferred does not
            // flag, then compares the new value with it. If there is no such change, the new value
            // is compared with a default-constructed MenuValue.
            MenuValue persistedValue = new MenuValue();

            IterateReverse(change =>
            {
                if(!(change is MenuValueChangeEntry valueChange))
                {
                    return KeepIterating;
                }

                if(change.Index != newChange.Index)
                {
                    return KeepIterating;
                }

                if(change.ShouldBeTransferred())
                {
                    return KeepIterating;
                }

                persistedValue = valueChange.MenuValue;

                return Break;
            });

            return current == persistedValue;
        }

        private Boolean ChangeRevertsPendingChanges(IMenuJournalEntry entry)
        {
            // Either a value change back to that value or a mark that is already pending counts as
            // a revert.
            return entry is MenuValueChangeEntry valueChange && RevertedToPersistedValue(valueChange)
                || IsMarkedEntry(entry) && AlreadyMarked(entry);
        }

        private Boolean IsMarkedEntry(IMenuJournalEntry entry)
        {
            return entry is IMenuMarkedEntry;
        }

        private Boolean AlreadyMarked(IMenuJournalEntry newChange)
        {
            if(!IsMarkedEntry(newChange))
            {
                return false;
            }

            var latestChanges = LatestChanges();
            // Example: if a transferable mark of menu 5 to 3 is among the latest changes, marking
            // menu 5 to 3 again returns true.
            var alreadyMarked = latestChanges.FirstOrDefault(c => c.EqualsBesidesOrigin(newChange));

            if(alreadyMarked == null)
            {
                return false;
            }

            if(alreadyMarked.ShouldBeTransferred())
            {
                return true;
            }

            return false;
        }

        private T IterateReverse<T>(Func<IMenuJournalEntry, Action<T>, Boolean> iterator)
        {
            // Adapts callbacks that report a result through the supplied action; returns the last
            // reported value, or default(T) if nothing was reported.
            var result = default(T);

            IterateReverse(entry =>
            {
                return iterator(entry, res => result = res);
            });

            return result;
        }

        private IEnumerable<IMenuJournalEntry> CreateSnapshot()
        {
            lock(_entries)
            {
                // Copies under the lock, so enumerators run over a fixed array while Record keeps
                // appending.
                return _entries.ToArray();
            }
        }


        public IEnumerator<IMenuJournalEntry> GetEnumerator()
        {
            return CreateSnapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public MenuValueJournal Clone()
        {
            lock(_entries)
            {
                // Copies the list under the lock; the entry objects themselves are shared between
                // both journals.
                return new MenuValueJournal(_entries);
            }
        }

        object ICloneable.Clone() => Clone();

        private sealed class JournalEntryVisitingStorage
        {
            private readonly HashSet<MenuIndex> _visitedIndices = new HashSet<MenuIndex>();
            private readonly HashSet<MenuValue> _visitedMarkedValues = new HashSet<MenuValue>();

            public Boolean FirstTimeVisiting(IMenuJournalEntry entry)
            {
                // Every entry marks its index as visited. A marked-value entry counts as
                // first-time when its value is new, even if its index was seen. Example, newest to
                // oldest: change 5→4, mark 5→3, change 5→3 yields true, true, false.
                var indexVisited = _visitedIndices.Add(entry.Index);

                if(entry is MenuValueMarkedEntry markedEntry)
                {
                    return _visitedMarkedValues.Add(markedEntry.MenuValue);
                }

                return indexVisited;
            }
        }
    }
}
