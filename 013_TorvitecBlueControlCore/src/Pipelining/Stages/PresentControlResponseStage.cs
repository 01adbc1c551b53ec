/*
 * Shows each following-procedure result that earlier stages left on the payload as an alert, one
 * after another. The text is chosen by the reported system info and formatted with its value.
 * Results are popped, so each is shown once, and the stage always reports success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ManualControl;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.Core;
using MvvmCross.Localization;
using SAL.BlueConnect.API.Devices.BlueControlEvent;

namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	public class PresentControlResponseStage : BaseDeviceStage
	{
		private readonly IUserDialogs _userDialogs;

		public PresentControlResponseStage(IUserDialogs userDialogs, IMenuLifecycle menuLifecycle, IAsyncDevice device)
			: base(menuLifecycle, device)
		{
			Guard.NotNull(userDialogs, nameof(userDialogs));

			_userDialogs = userDialogs;
		}

		public override async Task<bool> ExecuteAsync(DevicePayload payload)
		{
			IEnumerable<FollowingProcedureResult> controlResponses = payload.PopResultsFor<FollowingProcedureResult>();
			await HandleControlResponsesAsync(controlResponses).ConfigureAwait(false);

			return true;
		}

		private async Task HandleControlResponsesAsync(IEnumerable<FollowingProcedureResult> responses)
		{
			foreach (FollowingProcedureResult response in responses)
			{
				await HandleControlResponseAsync(response).ConfigureAwait(false);
			}
		}

		private Task HandleControlResponseAsync(FollowingProcedureResult result)
		{
			IBlueControlSystemInfo responseInfo = result.Response;
			// Results without a response show nothing.
			if (responseInfo == null)
				return Task.CompletedTask;
			string headerKey = string.Empty;
			// Each known system info maps to a localized text key, e.g. LEARNED_POWER to
			// control_response_learned_power; other values keep the empty key.
			switch (responseInfo.SystemInfo)
			{
				case SystemInfo.UNDEFINED:
					headerKey = "control_response_undefined";
					break;

				case SystemInfo.LEARNED_POWER:
					headerKey = "control_response_learned_power";
					break;

				case SystemInfo.COUNT_HCP_MEMBER:
					headerKey = "control_response_hcp_count";
					break;

				case SystemInfo.RADIO_CODE_SAVED:
					headerKey = "control_response_radio_code_saved";
					break;

				case SystemInfo.RADIO_CODES_DELETED:
					headerKey = "control_response_radio_code_deleted";
					break;

				case SystemInfo.RADIO_CODE_LEARNABLE:
					headerKey = "control_response_radio_code_learnable";
					break;
			}

			string message = Strings.LanguageBinder.GetText(headerKey, responseInfo.Value);
			// HandleControlResponsesAsync awaits this task, so alerts are shown one at a time.
			return _userDialogs.AlertAsync(message, Strings.ControlResponseTitle);
		}
	}
}
