namespace Torvitec.BlueControl.Core.Menus.Concept
{
	/// <summary>
	/// Actions that can be assigned to a control.
	/// </summary>
	/// <remarks>Pay attention: If multiple controls have the same action set, only the first action is evaluated.</remarks>
	public enum ControlAction
	{
		/// <summary>No action set/used.</summary>
		None,

		/// <summary>Control action 'reset'.</summary>
		Reset
	}
}
