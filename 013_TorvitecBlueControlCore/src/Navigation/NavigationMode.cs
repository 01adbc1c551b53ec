namespace Torvitec.BlueControl.Core.Navigation
{
	/// <summary>
	/// Specifies the possible directions of a navigation operation.
	/// </summary>
	public enum NavigationMode
	{
		/// <summary>
		/// Back keeps changes that are in progress; Cancel discards them.
		/// </summary>
		Back,

		Forward,

		/// <summary>
		/// Back navigation that cancels menu manual input and any changes in progress.
		/// </summary>
		Cancel,
	}
}
