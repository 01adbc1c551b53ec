using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	/// <summary>
	/// Maps between menu numbers and menu indexes in both directions. The throwing methods raise
	/// KeyNotFoundException when there is no mapping; use the Try variants when a missing mapping
	/// is expected.
	/// </summary>
	public interface IMenuIdentifierLookup
	{
		/// <summary>
		/// Retrieves the menu number for the given menu index.
		/// </summary>
		/// <param name="menuIndex">Menu index.</param>
		/// <returns>Menu number.</returns>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Menu index/number could not be found.</exception>
		MenuNumber NumberAtIndex(MenuIndex menuIndex);

		/// <summary>
		/// Tries to retrieve the menu number for the given menu index.
		/// </summary>
		/// <param name="menuIndex">Menu index.</param>
		/// <param name="menuNumber">Menu number.</param>
		/// <returns><see langword="true"/> if the mapping was found, <see langword="false"/> otherwise.</returns>
		bool TryGetNumberAtIndex(MenuIndex menuIndex, out MenuNumber menuNumber);

		/// <summary>
		/// Retrieves the menu index for the given menu number.
		/// </summary>
		/// <param name="menuNumber">Menu number.</param>
		/// <returns>Menu index.</returns>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Menu index/number could not be found.</exception>
		MenuIndex IndexForNumber(MenuNumber menuNumber);

		/// <summary>
		/// Tries to retrieve the menu index for the given menu number.
		/// </summary>
		/// <param name="menuNumber">Menu number.</param>
		/// <param name="menuIndex">Menu index.</param>
		/// <returns><see langword="true"/> if the mapping was found, <see langword="false"/> otherwise.</returns>
		bool TryGetIndexForNumber(MenuNumber menuNumber, out MenuIndex menuIndex);
	}
}
