/*
 * Writes a DoP number to the device, wrapped in user dialogs. The stage does nothing when the
 * number is invalid. If the control is a Torsteuerung560 reporting a version below
 * _minSupportedVersion, it shows an incompatibility alert instead of writing. Otherwise a loading
 * dialog covers the write, and an ErrorException is turned into a failure alert. Every path
 * returns true, so neither incompatibility nor a failed write stops the pipeline.
 */
namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	using System.Threading.Tasks;
	using Acr.UserDialogs;
	using App.Core.BlueConnect.Api;
	using App.Core.BlueConnect.Api.Devices;
	using Torvitec.BlueControl.Core.DeviceApi.Data;
	using Device;
	using DoP;
	using Torvitec.Core;
	using Localization;
	using Menus;
	using Payload;
	using SAL.BlueConnect.API.Devices;

	public class DopNumberStage : BaseDeviceStage
	{
		private readonly IUserDialogs _userDialogs;
		private readonly DopNumber _dopNumber;

		public override bool NeedsExecute => _dopNumber.IsValid;

		public DopNumberStage(
			IMenuLifecycle menuLifecycle,
			IAsyncDevice device,
			DopNumber dopNumber,
			IUserDialogs userDialogs)
			: base(menuLifecycle, device)
		{
			Guard.NotNull(dopNumber, nameof(dopNumber));
			Guard.NotNull(userDialogs, nameof(userDialogs));

			_dopNumber = dopNumber;
			_userDialogs = userDialogs;
		}

		public override async Task<bool> ExecuteAsync(DevicePayload payload)
		{
			// Mirrors NeedsExecute, for callers that invoke the stage without checking it first.
			if (!_dopNumber.IsValid)
			{
				return true;
			}

			// For example, a Torsteuerung560 reporting an older version gets the alert and nothing
			// is written to the device.
			if (await IsIncompatibleControlAsync().ConfigureAwait(false))
			{
				await _userDialogs
					.AlertAsync(Strings.InitialMenuSettingsDopIncompatibleControl)
					.ConfigureAwait(false);
				return true;
			}


			var dialog = _userDialogs.Loading(Strings.ServiceAndMaintenanceOverviewDopNumberDialogSavingDopTitle);
			try
			{
				await Device
					.SetDOPNumberAsync(_dopNumber)
					.ConfigureAwait(false);
			}
			catch (ErrorException)
			{
				// Closes the loading indicator before the failure alert is shown. Only
				// ErrorException is caught; any other exception propagates after the finally block
				// runs.
				dialog?.Dispose();
				await _userDialogs
					.AlertAsync(Strings.ServiceAndMaintenanceOverviewDopNumberDialogSavingDopFailure)
					.ConfigureAwait(false);
			}
			finally
			{
				dialog?.Dispose();
			}

			return true;
		}

		private async Task<bool> IsIncompatibleControlAsync()
		{
			// Controls other than Torsteuerung560 count as compatible without their version being
			// read.
			var result = Device.GetControl() == WellknownControl.Torsteuerung560;
			if (result)
			{
				result = await Device
					                .GetVersionAsync(SoftwareVersion.DEFAULT)
					                .ConfigureAwait(false)
				         < _minSupportedVersion;
			}

			return result;
		}

		/// <summary>
		/// Lower bound compared against the device version with &lt;; a device reporting exactly
		/// this version is not considered incompatible.
		/// </summary>
		private readonly ControlVersion _minSupportedVersion = new ControlVersion("00.bx");
	}
}
