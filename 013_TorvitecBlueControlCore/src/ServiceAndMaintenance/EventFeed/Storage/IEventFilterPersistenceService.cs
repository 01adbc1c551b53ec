/*
 * Stores and reads one enabled flag for each EventType filter.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Storage
{
	public interface IEventFilterPersistenceService
	{
		bool StateForFilter(EventType type);

		void PersistStateForFilter(EventType type, bool enabled);
	}
}
