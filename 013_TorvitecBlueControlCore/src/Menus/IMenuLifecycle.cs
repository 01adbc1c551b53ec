/*
 * Values come in through ApplyValue, ApplyValues and ApplyDefaultValues, leave through
 * RemoveValue, and can be re-tagged with Mark, and each of these calls carries a ValueOrigin.
 * Single-menu calls return a MenuChangeResult, while the bulk, default and filter-based calls
 * return nothing. State is exposed as Values, PersistedValues, the Changes journal and
 * PendingMenus, next to the lookups and the MenuConcept they use.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;

using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus
{
	/// <summary>
	/// Tracks the menu values of a menu concept and their changes.
	/// </summary>
	public interface IMenuLifecycle : ICloneable<IMenuLifecycle>, System.ICloneable
	{
		MenuChangeResult ApplyValue(MenuValue value, ValueOrigin origin);

		void ApplyValues(IMenuValuesSnapshot values, ValueOrigin origin, IFilter<Menu> filter);

		void ApplyValues(IMenuValuesSnapshot values, ValueOrigin origin);

		void ApplyDefaultValues();

		MenuChangeResult RemoveValue(MenuIndex index, ValueOrigin origin);

		void Mark(IFilter<Menu> filter, ValueOrigin origin);

		MenuChangeResult Mark(MenuIndex index, ValueOrigin origin);

		MenuChangeResult Mark(MenuValue value, ValueOrigin origin);

		void FlushChanges();

		bool HasValueWithOrigin(ValueOrigin origin);

		IMenuValuesSnapshot Values { get; }

		IMenuValuesSnapshot PersistedValues { get; }

		IMenuIdentifierLookup IdentifierLookup { get; }

		IMenuAvailabilityLookup AvailabilityLookup { get; }

		MenuConcept MenuConcept { get; }

		MenuValueJournal Changes { get; }

		IEnumerable<StatefulMenu> PendingMenus { get; }

		/// <summary>
		/// defaultValue is optional and nullable, so a caller may leave out a fallback.
		/// </summary>
		short ValueForMenu(MenuIndex menuIndex, short? defaultValue = null);

		bool IsPending(MenuIndex index);

		bool IsPending(MenuValue menuValue);
	}
}
