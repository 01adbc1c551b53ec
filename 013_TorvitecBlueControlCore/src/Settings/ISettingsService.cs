/*
 * A single read-write string setting named ServicePasswordHash.
 */
namespace Torvitec.BlueControl.Core.Settings
{
	public interface ISettingsService
	{
		string ServicePasswordHash { set; get; }
	}
}
