using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;

using System;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Data
{
	/// <summary>
	/// Immutable set of menu values. Every With, Without and ApplyFilter call returns a new
	/// snapshot and leaves this instance unchanged.
	/// </summary>
	public interface IMenuValuesSnapshot : IReadOnlyCollection<MenuValue>, IEquatable<IMenuValuesSnapshot>
	{
		/// <summary>
		/// Throws for a missing index in the indexer; use TryGetMenuValueAtIndex when the index may
		/// be absent.
		/// </summary>
		MenuValue this[MenuIndex index] { get; }

		/// <summary>
		/// Checks if there is a value at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns><c>True</c> if the given index has a value, <c>False</c> otherwise.</returns>
		bool HasMenuValueAtIndex(MenuIndex index);

		/// <summary>
		/// Checks if there is a value at the specified index and retrieves it if so.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		/// <returns><c>True</c> if the given index has a value, <c>False</c> otherwise.</returns>
		bool TryGetMenuValueAtIndex(MenuIndex index, out MenuValue value);

		/// <summary>
		/// Creates a new snapshot with the applied change at index. If there is no menu at that index, a value is added.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		IMenuValuesSnapshot WithChange(MenuIndex index, short value);

		/// <summary>
		/// Creates a new snapshot with the applied change at index. If there is no menu at that index, a value is added.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		IMenuValuesSnapshot WithChange(MenuValue value);

		/// <summary>
		/// Applies each value in turn, so a later value for the same index overrides an earlier
		/// one.
		/// </summary>
		IMenuValuesSnapshot WithChanges(IEnumerable<MenuValue> values);

		/// <summary>
		/// Returns a snapshot without the menu at the index.
		/// </summary>
		IMenuValuesSnapshot WithoutMenu(MenuIndex index);

		/// <summary>
		/// Applies ascending order.
		/// </summary>
		/// <returns></returns>
		IMenuValuesSnapshot WithSortedValues();

		/// <summary>
		/// Keeps only the values that pass the filter.
		/// </summary>
		IMenuValuesSnapshot ApplyFilter(IFilter<MenuValue> filter);

		IMenuValuesSnapshot ApplyFilter(Func<MenuValue, bool> filter);

		/// <summary>
		/// Extracts the menu indexes that represent at least one difference between the two snapshots.
		/// </summary>
		/// <param name="snapshot"></param>
		/// <returns>Menu indexes of different values.</returns>
		IEnumerable<MenuIndex> MenuIndexesForValueDifferencesTo(IMenuValuesSnapshot snapshot);
	}
}
