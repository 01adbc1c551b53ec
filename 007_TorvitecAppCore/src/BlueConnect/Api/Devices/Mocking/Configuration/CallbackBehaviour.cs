/*
 * Selects whether a mock device's callbacks succeed or fail.
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration
{
	public enum CallbackBehaviour
	{
		Succeed,
		Fail
	}
}
