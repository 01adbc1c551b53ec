namespace Torvitec.BlueControl.Core.Menus.Timing
{
	/// <summary>
	/// Components a timestamp is composed of.
	/// </summary>
	public enum TimestampUnit
	{
		/// <summary>
		/// Each unit corresponds to a separate menu.
		/// </summary>
		Clock,

		Year,

		DayAndMonth
	}
}
