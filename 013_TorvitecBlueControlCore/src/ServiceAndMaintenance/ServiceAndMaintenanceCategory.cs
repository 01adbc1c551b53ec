/*
 * Top-level service and maintenance areas: overview, event feed and settings.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
	public enum ServiceAndMaintenanceCategory
	{
		Overview,

		EventFeed,

		Settings
	}
}
