namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed
{
	/// <summary>
	/// Distinguishes the section a view model represents in the service view's date event groups.
	/// </summary>
	public enum Position
	{
		/// <summary>
		/// The given group only contains this event.
		/// </summary>
		Solo,

		/// <summary>
		/// The event is has just been placed first in its group.
		/// </summary>
		Start,

		/// <summary>
		/// This event is between the first and last event of its group.
		/// </summary>
		Middle,

		/// <summary>
		/// The event has just been placed last in its group.
		/// </summary>
		End
	}
}
