using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Conditions;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	/// <summary>
	/// Answers whether menus or conditioned models may be shown, based on hidden flags and
	/// conditions.
	/// </summary>
	public interface IMenuAvailabilityLookup
	{
		/// <summary>
		///     Determines if a menu is available.
		/// </summary>
		/// <remarks>A menu is not available if it is marked as hidden or it is disabled by other menus.</remarks>
		/// <param name="menuNumber"></param>
		/// <returns><see langword="true"/> if the menu with matching number is available, <see langword="false"/> otherwise.</returns>
		bool MenuAvailable(MenuNumber menuNumber);

		/// <summary>
		///     Determines if a menu is available.
		/// </summary>
		/// <remarks>A menu is not available if it is marked as hidden or it is disabled by other menus.</remarks>
		/// <param name="menuIndex"></param>
		/// <returns><see langword="true"/> if the menu with matching index is available, <see langword="false"/> otherwise.</returns>
		bool MenuAvailable(MenuIndex menuIndex);

		/// <summary>
		///     Determines if an <see cref="IConditionable"/> object is available.
		/// </summary>
		/// <remarks>An object is unavailable when its condition is not met.</remarks>
		/// <param name="model"></param>
		/// <returns><see langword="true"/> if the model is marked as available, <see langword="false"/> otherwise.</returns>
		bool ModelAvailable(IConditionable model);
	}
}
