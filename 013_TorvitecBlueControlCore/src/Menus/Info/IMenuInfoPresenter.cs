using System;

namespace Torvitec.BlueControl.Core.Menus.Info
{
	/// <summary>
	/// Protocol providing functionality for presenting information regarding different menus.
	/// </summary>
	public interface IMenuInfoPresenter
	{
		/// <summary>
		/// Determines whether information about the specified menu exists.
		/// </summary>
		/// <param name="query">Query combining control and menu index.</param>
		/// <returns><see langword="true"/> If there is information, <see langword="False"/> otherwise.</returns>
		bool HasInfoFor(MenuInfoQuery query);

		/// <summary>
		/// Determines whether instructions for the specified menu exists.
		/// </summary>
		/// <param name="query">Query combining control and menu index.</param>
		/// <returns><see langword="true"/> If there are instructions, <see langword="False"/> otherwise.</returns>
		bool HasInstructionsFor(MenuInfoQuery query);

		/// <summary>
		/// Retrieves the extended and informative text for the specified menu.
		/// </summary>
		/// <param name="query">Query combining control and menu index.</param>
		/// <returns>Instruction text.</returns>
		string InstructionsFor(MenuInfoQuery query);

		/// <summary>
		/// Displays the extended and informative text for the specified menu.
		/// </summary>
		/// <param name="query">Query combining control and menu index.</param>
		/// <returns>Retention token.</returns>
		IDisposable ShowInfoFor(MenuInfoQuery query);
	}
}
