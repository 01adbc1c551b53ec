/*
 * Holds an immutable, ordered list of menu values and looks entries up by menu index with a linear
 * scan. Every change method returns a snapshot instead of mutating this one. WithChange and
 * WithoutMenu hand back the same instance when nothing changes, so a reference check can detect a
 * no-op. ApplyFilter, enumeration and the difference query all work on the snapshot as an
 * IEnumerable<MenuValue>, and equality is built from differences in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.Core;
using JetBrains.Annotations;

namespace Torvitec.BlueControl.Core.Menus.Data
{
    public class MenuValuesSnapshot : IMenuValuesSnapshot
    {
        private readonly ImmutableList<MenuValue> _values;

        public MenuValue this[MenuIndex index]
        {
            get
            {
                // Scans in list order and returns the first entry with the index, so with
                // duplicate indexes passed to the public constructor the earliest one wins; a
                // missing index throws rather than returning a default.
                foreach (var value in _values)
                {
                    if (value.Index == index)
                    {
                        return value;
                    }
                }
                throw new KeyNotFoundException($"No menu with index {index} could be found");
            }
        }

        public int Count => _values.Count; 

        public bool HasMenuValueAtIndex(MenuIndex index)
        {
            return TryGetMenuValueAtIndex(index, out _);
        }

        public bool TryGetMenuValueAtIndex(MenuIndex index, out MenuValue value)
        {
            foreach (var current in _values)
            {
                if (current.Index == index)
                {
                    value = current;
                    return true;
                }
            }
            value = default(MenuValue);
            return false;
        }

        /// <summary>
        /// The null check here only turns a null argument into a null list, so the guard in the
        /// private constructor is what rejects it.
        /// </summary>
        public MenuValuesSnapshot([NotNull] IEnumerable<MenuValue> values)
            : this(values != null ? values.ToImmutableList() : null) { }

        public MenuValuesSnapshot() : this(ImmutableList<MenuValue>.Empty)
        {
        }
        private MenuValuesSnapshot([NotNull] ImmutableList<MenuValue> values)
        {
            Guard.NotNull(values, nameof(values));
            
            _values = values;
        }

        public IMenuValuesSnapshot WithChange(MenuIndex index, short value)
        {
            return WithChange(new MenuValue(index, value));
        }

        public IMenuValuesSnapshot WithChange(MenuValue value)
        {
            ImmutableList<MenuValue> newValues;

            if (TryGetMenuValueAtIndex(value.Index, out var previousValue))
            {
                // Example: with index 3 holding 5, WithChange(3, 5) returns this; WithChange(3, 7)
                // replaces the entry in place, keeping its position; a new index 4 is appended at
                // the end.
                if (previousValue.Value == value.Value)
                {
                    return this;
                }
                newValues = _values.Replace(previousValue, value);
            }
            else
            {
                newValues = _values.Add(value);
            }

            return new MenuValuesSnapshot(newValues);
        }

        public IMenuValuesSnapshot WithChanges(IEnumerable<MenuValue> values)
        {
            Guard.NotNull(values, nameof(values));

            var newValues = _values;
            // Changes are applied one after another to the growing list, so a later value for the
            // same index overrides an earlier one; a new snapshot is returned even when nothing
            // differs.
            foreach (var newValue in values)
            {
                var existingValue = newValues.Find(v => v.Index == newValue.Index);
                if (existingValue == default(MenuValue))
                {
                    newValues = newValues.Add(newValue);
                }
                else
                {
                    newValues = newValues.Replace(existingValue, newValue);
                }
            }

            return new MenuValuesSnapshot(newValues);
        }

        public IMenuValuesSnapshot WithoutMenu(MenuIndex index)
        {
            // Only the first entry with the index is removed; an absent index returns this
            // unchanged.
            for (var i = 0; i < _values.Count; ++i)
            {
                if (_values[i].Index == index)
                {
                    return new MenuValuesSnapshot(_values.RemoveAt(i));
                }
            }

            return this;
        }

        public IMenuValuesSnapshot ApplyFilter(IFilter<MenuValue> filter)
        {
            Guard.NotNull(filter, nameof(filter));

            // The snapshot itself is passed as the item sequence, so the filter sees the values in
            // their current order.
            return new MenuValuesSnapshot(
                filter.Filter(this)
            );
        }

        public IMenuValuesSnapshot ApplyFilter(Func<MenuValue, bool> filter)
        {
            Guard.NotNull(filter, nameof(filter));
            
            return new MenuValuesSnapshot(
                 this.Where(filter)
            );
        }

        public IEnumerable<MenuIndex> MenuIndexesForValueDifferencesTo(IMenuValuesSnapshot snapshot)
        {
            Guard.NotNull(snapshot, nameof(snapshot));

            // Yields the index of each entry in this snapshot that Except cannot find in the other
            // snapshot under MenuValue equality; entries present only in the other snapshot are
            // not reported.
            return this.Except(snapshot).Select(menu => menu.Index);
        }

        public IMenuValuesSnapshot WithSortedValues()
        {
            // ImmutableList.Sort returns a new list ordered by ascending menu index and leaves the
            // list of this snapshot untouched.
            return new MenuValuesSnapshot(
                _values.Sort((r1, r2) => r1.Index.CompareTo(r2.Index))
            );
        }

        public IEnumerator<MenuValue> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();

        /// <summary>
        /// The difference is checked in both directions, so a snapshot does not equal a superset
        /// of itself.
        /// </summary>
        public bool Equals(IMenuValuesSnapshot other)
        {
            Guard.NotNull(other, nameof(other));

            return !MenuIndexesForValueDifferencesTo(other).Any() && !other.Except(this).Any();
        }

        public override bool Equals(object obj)
        {
            return obj is IMenuValuesSnapshot other && Equals(other);
        }

        public static bool operator ==(MenuValuesSnapshot a, IMenuValuesSnapshot b) => Equals(a, b);
        public static bool operator !=(MenuValuesSnapshot a, IMenuValuesSnapshot b) => !Equals(a, b);

        public override int GetHashCode() => _values.GetHashCode();
    }
}
