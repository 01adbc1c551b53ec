/*
 * Kinds of maintenance settings to load; Menus is the only member.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
	public enum MaintenanceSettingsType
	{
		Menus
	}
}
