/*
 * Collects controls, engines and versions through Add calls and two notification hooks, and
 * AssembleText returns the resulting text.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Device;

namespace Torvitec.BlueControl.Core.Menus.Services
{
	public interface ISupportedControlsFormatter
	{
		void AddControl(Control control);

		void AddEngine(Engine engine);

		void AddVersion(ControlVersion version);

		void OnEngineWasAdded();

		void OnControlAdded();

		string AssembleText();
	}
}
