using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Conditions.Visitors;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.BlueControl.Core.Menus.Visitors;
using Torvitec.Core;
using ICloneable = System.ICloneable;

namespace Torvitec.BlueControl.Core.Menus
{
    /// <summary>
    ///     Manages instances of a menu structure defined by a
    ///     <see cref="global::Torvitec.BlueControl.Core.Menus.Concept.MenuConcept" /> while exposing state such as
    ///     <see cref="Values" /> and <see cref="Changes" />.
    /// </summary>
    /// <remarks>
    ///     Contains a snapshot of menu identifiers and their values. Optionally tracks value changes with a
    ///     <see cref="global::Torvitec.BlueControl.Core.Menus.Journaling.MenuValueJournal" />.
    /// </remarks>
    /// <seealso cref="global::Torvitec.BlueControl.Core.Menus.MenuLifecycle" />
    public class MenuLifecycle : IMenuLifecycle, ToBeMovedToAppCore.ICloneable<IMenuLifecycle>, ICloneable
    {
        /// <summary>
        ///     An in-memory representation of a menu structure, defined by a
        ///     <see cref="global::Torvitec.BlueControl.Core.Menus.Concept.MenuConcept" />.
        /// </summary>
        public MenuConcept MenuConcept { get; }

        /// <summary>
        ///     Holds values for all available menu entries.
        /// </summary>
        public IMenuValuesSnapshot Values { get; private set; }

        /// <summary>
        ///     Tracks all value changes for this <see cref="global::Torvitec.BlueControl.Core.Menus.MenuLifecycle" />.
        /// </summary>
        public MenuValueJournal Changes { get; }

        /// <summary>
        ///     An index <see cref="global::Torvitec.BlueControl.Core.Menus.Concept.Lookups.IMenuLookup" /> associated to this
        ///     instance.
        /// </summary>
        public IMenuIdentifierLookup IdentifierLookup { get; }

        /// <summary>
        ///     An availability <see cref="global::Torvitec.BlueControl.Core.Menus.Concept.Lookups.IMenuLookup" /> associated to
        ///     this instance.
        /// </summary>
        public IMenuAvailabilityLookup AvailabilityLookup { get; }

        /// <summary>
        ///     All values that have been confirmed by the control device.
        /// </summary>
        public IMenuValuesSnapshot PersistedValues { get; private set; }

        /// <summary>
        ///     Creates a new instance of mapped values from the menu's concept and its current menu values.
        /// </summary>
        /// <remarks>
        ///     All missing items in <see cref="Values" />will be set to "0" in the resulting collection.
        /// </remarks>
        /// <returns>A new <see cref="MenuValuesSnapshot" />.</returns>
        private IMenuValuesSnapshot AllValues =>
            new MenuValuesSnapshot(MenuConcept.Menus
                .Select(m => new MenuValue(m.Index, ValueForMenu(m.Index))).ToList());

        /// <summary>
        ///     Initializes this instance with all menu values set to "0".
        /// </summary>
        /// <param name="menuConcept">The menu structure definition.</param>
        public MenuLifecycle(MenuConcept menuConcept)
            : this(menuConcept, new MenuValuesSnapshot())
        {
        }

        /// <summary>
        ///     Initializes this instance with a set of values.
        /// </summary>
        /// <param name="menuConcept">The menu structure definition.</param>
        /// <param name="values">The initial menu values.</param>
        public MenuLifecycle(MenuConcept menuConcept, IMenuValuesSnapshot values)
            : this(menuConcept, values, null)
        {
        }

        private MenuLifecycle(MenuConcept menuConcept, IMenuValuesSnapshot values, MenuValueJournal changes)
        {
            Guard.NotNull(menuConcept, nameof(menuConcept));
            Guard.NotNull(values, nameof(values));

            MenuConcept = menuConcept;
            Values = values;
            // The persisted baseline is taken before any change is journaled, so every menu in the
            // concept starts at its current value or 0.
            PersistedValues = AllValues;
            // A journal passed in by Clone is reused as given; otherwise a fresh journal is bound
            // to this instance.
            Changes = changes ?? MenuValueJournal.For(this);
            // Both lookups are built last because they receive this instance and may read the
            // state assigned above.
            IdentifierLookup = new MenuLifecycleIdentifierLookup(this);
            AvailabilityLookup = new MenuAvailabilityLookup(this);
        }

        /// <summary>
        ///     Applies a collection of <paramref name="values" /> to the underlying <see cref="MenuValuesSnapshot" />.
        /// </summary>
        /// <param name="values">The values to set.</param>
        /// <param name="origin">Specifies the origin of the changes. This information is persisted with the tracked changes.</param>
        /// <param name="filter">The filter to limit the applicable menus.</param>
        public void ApplyValues(IMenuValuesSnapshot values, ValueOrigin origin,
            IFilter<Menu> filter)
        {
            Guard.NotNull(values, nameof(values));
            Guard.NotNull(filter, nameof(filter));

            // Values for menus the filter rejects are dropped before anything is applied or
            // journaled.
            var filtered = filter.ToMenuValueFilter(MenuConcept).Filter(values);
            var valuesSnapshot = new MenuValuesSnapshot(filtered);
            ApplyValues(valuesSnapshot, origin);
        }


        /// <summary>
        ///     Applies a collection of <paramref name="values" /> to the underlying <see cref="MenuValuesSnapshot" />.
        /// </summary>
        /// <param name="values">The values to set.</param>
        /// <param name="origin">Specifies the origin of the changes. This information is persisted with the tracked changes.</param>
        public void ApplyValues(IMenuValuesSnapshot values, ValueOrigin origin)
        {
            Guard.NotNull(values, nameof(values));

            var filter = new Filters.KnownMenusFilter(MenuConcept);
            // Only values for menus known to the concept are kept; values for unknown indices are
            // never written or recorded.
            var changed = values.ApplyFilter(filter);

            // The snapshot is replaced before the journal is written, so each recorded change
            // already matches Values.
            Values = Values.WithChanges(changed);
            // One journal entry is recorded per kept value, all with the same origin.
            foreach (var c in changed)
                Changes.Record(c, origin);
        }


        /// <summary>
        ///     Marks a single <paramref name="value" /> as modified and tracks it in the <see cref="Changes" />.
        /// </summary>
        /// <remarks>
        ///     The change isn't marked as transferred and will result in returning <c>true</c> when called on
        ///     <see cref="HasPendingChanges" />.
        /// </remarks>
        /// <param name="value">The value to set.</param>
        /// <param name="origin">Specifies the origin of the change. This information is persisted with the tracked change.</param>
        public MenuChangeResult ApplyValue(MenuValue value, ValueOrigin origin)
        {
            // This overload skips the known-menus filter, so a value for any index is stored and
            // recorded.
            Values = Values.WithChange(value);
            return Changes.Record(value, origin);
        }

        /// <summary>
        /// Applies default values to the lifecycle. 
        /// </summary>
        public void ApplyDefaultValues()
        {
            var valuesToApply = new MenuValuesSnapshot();
            // Applying an empty snapshot changes no value and records nothing.
            ApplyValues(valuesToApply, default(ValueOrigin));

            // Values are corrected against the concept's conditions, with corrections recorded as
            // Initial.
            var defaultVisitor = new ValueCorrectingConditionVisitor(ValueOrigin.Initial);
            defaultVisitor.Visit(this);
        }

        /// <summary>
        ///     Removes a menu's value from the underlying <see cref="MenuValuesSnapshot" />.
        /// </summary>
        /// <param name="index">The menu index.</param>
        /// <param name="origin">
        /// Specifies the origin of the removal. This information is persisted with the tracked removal.
        /// For valid values see <see cref="ValueOrigin"/>.
        /// </param>
        public MenuChangeResult RemoveValue(MenuIndex index, ValueOrigin origin)
        {
            // The value is removed first, so ValueForMenu returns its default for this index
            // afterwards.
            Values = Values.WithoutMenu(index);
            return Changes.RecordRemoval(index, origin);
        }

        /// <summary>
        ///     Marks all menus associated to a filter's result as changed.
        /// </summary>
        /// <param name="filter">The filter to limit the menus that are marked.</param>
        /// <param name="origin">Specifies the filter of the change. This information is persisted with the tracked change.</param>
        public void Mark(IFilter<Menu> filter, ValueOrigin origin)
        {
            Guard.NotNull(filter, nameof(filter));

            // Each matching menu is marked separately, in the order the filter returns them.
            var targetMenus = filter.Filter(MenuConcept.Menus);
            foreach (var menu in targetMenus)
                Mark(menu.Index, origin);
        }

        /// <summary>
        ///     Marks a menu at <paramref name="index" /> and its current value as transferred.
        /// </summary>
        /// <param name="index">The menu's index.</param>
        /// <param name="origin">Specifies the filter of the change. This information is persisted with the tracked menu.</param>
        public MenuChangeResult Mark(MenuIndex index, ValueOrigin origin)
        {
            return Changes.Mark(index, origin);
        }

        /// <summary>
        ///     Marks a menu value and its current value as transferred.
        /// </summary>
        /// <param name="origin">Specifies the filter of the change. This information is persisted with the tracked menu.</param>
        public MenuChangeResult Mark(MenuValue value, ValueOrigin origin)
        {
            return Changes.Mark(value, origin);
        }

        /// <summary>
        /// Validates all changes and updates the <see cref="PersistedValues"/>.
        /// </summary>
        /// <exception cref="ValueConditionUnfulfilledException">If one or more changes are not validated successfully.</exception>
        public void FlushChanges()
        {
            // Validation runs first; if it throws, PersistedValues keeps its previous baseline.
            Changes.ValidateAll();
            // The new baseline covers every concept menu, with 0 for any menu without a value.
            PersistedValues = AllValues;
        }

        /// <summary>
        /// Indicates if any change has the specified origin and is associated to an available menu
        /// from the current concept.
        /// </summary>
        /// <param name="origin">The origin to search.</param>
        /// <returns><c>true</c>if a corresponding change was found, <c>false</c> otherwise.</returns>
        public bool HasValueWithOrigin(ValueOrigin origin)
        {
            // Only the latest change per menu is considered, and changes for unavailable menus are
            // ignored.
            return Changes.LatestChanges().Any(change => change.Origin == origin && AvailabilityLookup.MenuAvailable(change.Index));
        }

        /// <summary>
        ///     Creates a deep copy of the lifecycle.  
        /// </summary>
        public IMenuLifecycle Clone()
        {
            // Values is shared with the clone, while the journal is cloned so recorded changes
            // diverge independently.
            return new MenuLifecycle(MenuConcept, Values, Changes.Clone());
        }

        /// <summary>
        ///     Transient menus meaning all changes that are marked as pending.
        /// </summary>
        /// <seealso cref="StatefulMenu" />
        public IEnumerable<StatefulMenu> PendingMenus
        {
            get
            {
                // The pending list is materialized once, so the loop below works on a fixed set
                // even if the journal changes while iterating.
                var userModifiedEntries = CollectPendingChanges();

                foreach (var change in userModifiedEntries)
                {
                    var changedMenu = MenuConcept.MenuAtIndex(change.Index);
                    // A change whose index has no menu in the concept is skipped; the break only
                    // stops an attached debugger.
                    if (Debugger.IsAttached && changedMenu == null)
                        Debugger.Break();

                    if (changedMenu != null)
                    {
                        // Set `MenuValue` if available.
                        if (!HasMenuValue(change, out var value))
                        {
                            // Without a known value, the pending menu is reported by origin only.
                            yield return new StatefulMenu(changedMenu, change.Origin);
                            continue;
                        }

                        // List menus get the value-carrying stateful types; any other menu type
                        // falls to the plain form.
                        switch (changedMenu)
                        {
                            case ListMenu lm:
                                yield return new StatefulParameteredMenu<ListMenu>(lm, change.Origin, value.Value);
                                break;
                            case FunctionalListMenu flm:
                                yield return new StatefulFunctionalListMenu(flm, change.Origin, value.Value);
                                break;
                            default:
                                yield return new StatefulMenu(changedMenu, change.Origin, value.Value);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Looks up a value for a specific menu.
        /// </summary>
        /// <param name="menuIndex">The menu's index.</param>
        /// <param name="defaultValue">The default value to return if no value is associated for the specified entry.</param>
        public short ValueForMenu(MenuIndex menuIndex, short? defaultValue = null)
        {
            if (Values.TryGetMenuValueAtIndex(menuIndex, out var value))
                return value.Value;
            // With no stored value and no default, 0 is returned, the same as for unset menus in
            // AllValues.
            return defaultValue ?? 0;
        }

        /// <summary>
        ///     Identifies if a change is marked in <see cref="Changes" /> and not marked as transferred.
        /// </summary>
        /// <param name="index">The index of the menu to query.</param>
        /// <returns>If a menu and it's last change is marked as transferred <c>true</c>, <c>false</c> otherwise.</returns>
        public bool IsPending(MenuIndex index)
        {
            return CollectPendingChanges().Any(c => c.Index == index);
        }

        /// <summary>
        ///     Identifies if a change is marked in <see cref="Changes" /> and not marked as transferred.
        /// </summary>
        /// <param name="menuValue">The value to inspect.</param>
        /// <returns>If a menu and it's last change is marked as transferred <c>true</c>, <c>false</c> otherwise.</returns>
        public bool IsPending(MenuValue menuValue)
        {
            // Only value-carrying entries are compared, so removals and index-only marks never
            // match here.
            return CollectPendingChanges().OfType<IMenuValueJournalEntry>().Any(c => c.MenuValue == menuValue);
        }

        /// <summary>
        ///     Enumerates changes that are not marked as transferred, meaning <see cref="IMenuJournalEntry.ShouldBeTransferred" />
        ///     returns <c>true</c>.
        /// </summary>
        private IEnumerable<IMenuJournalEntry> CollectPendingChanges()
        {
            // An entry is pending only if its menu is currently available and it still reports
            // that it should be transferred.
            var changesToHandle = Changes.LatestChanges()
                                         .Where(c => AvailabilityLookup.MenuAvailable(c.Index))
                                         .Where(c => c.ShouldBeTransferred());

            return changesToHandle.ToList();
        }

        /// <summary>
        /// Indicates if a change specifies an absolute value.
        /// </summary>
        /// <param name="entry">The change.</param>
        /// <param name="value">The associated value if it exists.</param>
        /// <returns><c>true</c> if a value is specified, <c>false</c> otherwise.</returns>
        private bool HasMenuValue(IMenuJournalEntry entry, out MenuValue value)
        {
            // A marked entry carries the value it was marked with, which takes precedence over the
            // current snapshot.
            if (entry is MenuValueMarkedEntry marked)
            {
                value = marked.MenuValue;
                return true;
            }

            // fallback, should prevent any/most issues from not known cases
            return Values.TryGetMenuValueAtIndex(entry.Index, out value);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    public static class MenuLifecycleExtensions
    {
        /// <summary>
        /// Indicates if a value or marker is pending in the specified lifecycle.
        /// </summary>
        /// <param name="lifecycle">The value to inspect.</param>
        public static bool HasPendingChanges(this IMenuLifecycle lifecycle)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));
            // Only UserInitiated and System origins count as pending; Automatic and Initial
            // changes never do.
            return lifecycle.HasValueWithOrigin(ValueOrigin.UserInitiated) ||
                   lifecycle.HasValueWithOrigin(ValueOrigin.System);
        }
    }
}
