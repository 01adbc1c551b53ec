/*
 * Pairs one event type with an on/off flag under a LiteDB ObjectId.
 */
using LiteDB;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed
{
	public class FilterState
	{
		public ObjectId Id { get; set; }

		public EventType Event { get; set; }

		public bool Enabled { get; set; }
	}
}
