/*
 * Categories of event feed entries, also used as keys for filter persistence.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed
{
	public enum EventType
	{
		Error,
		Message,
		Maintenance,
		DailyRide,
		MenuHistory
	}
}
