namespace Torvitec.BlueControl.Core.Menus.Data
{
	/// <summary>
	/// Where a value came from. Stored as a byte, so the numbers must stay stable.
	/// </summary>
	public enum ValueOrigin : byte
	{
		Initial = 0,

		System = 1,

		Automatic = 2,

		UserInitiated = 3,   // user input via manual input

		Validated = 4,       // validated from login user input
	}
}
