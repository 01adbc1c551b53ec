/*
 * Sections that can be loaded for the service overview: control, common and statistics.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading
{
	public enum OverviewType
	{
		ControlInformation,
		CommonInformation,
		Statistics
	}
}
