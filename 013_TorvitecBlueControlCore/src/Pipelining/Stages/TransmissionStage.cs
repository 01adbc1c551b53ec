/*
 * Sends the lifecycle's current values of the requested menus to the device while a progress
 * dialog shows transfer progress. The requested indices select the device properties, which are
 * logged and then written in one call. If a property fails, an alert names the menu by number and
 * text, and the stage ends with false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Exceptions;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Text;
using MvvmCross.Localization;
using MvvmCross.Logging;
using SAL.BlueConnect.API;

namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	public class TransmissionStage : BaseDeviceStage<TransmissionRequest>
	{
		private readonly IMvxLog _log;
		private readonly IUserDialogs _userDialogs;
		private readonly IMvxLanguageBinder _languageBinder;

		public TransmissionStage(IMenuLifecycle menuLifecycle, IAsyncDevice device, IMvxLogProvider logProvider, IUserDialogs userDialogs, IMvxLanguageBinder languageBinder)
			: base(menuLifecycle, device)
		{
			Guard.NotNull(logProvider, nameof(logProvider));
			Guard.NotNull(userDialogs, nameof(userDialogs));
			Guard.NotNull(languageBinder, nameof(languageBinder));

			_log = logProvider.GetLogFor(this);
			_userDialogs = userDialogs;
			_languageBinder = languageBinder;
		}

		protected override async Task<bool> ExecuteAsync(DevicePayload payload, IEnumerable<TransmissionRequest> requests)
		{
			using (IProgressDialog dialog = _userDialogs.Progress(Strings.CommonTransmitting))
			{
				// The dialog is disposed when this block ends, so the reporter must cope with
				// updates that arrive later.
				IProgress<IPropertyTransmissionProgress> progressReporter = NewProgressReporter(dialog);
				return await TransmitAsync(requests, progressReporter).ConfigureAwait(false);
			}
		}

		private static IProgress<IPropertyTransmissionProgress> NewProgressReporter(IProgressDialog dialog)
		{
			// A weak reference keeps the closure from holding the dialog alive; Progress<T> posts
			// callbacks through the captured context, so they may run after the dialog is gone or
			// hidden, and both cases are ignored.
			WeakReference<IProgressDialog> dialogRef = new WeakReference<IProgressDialog>(dialog);
			return new Progress<IPropertyTransmissionProgress>(progress =>
			{
				if (dialogRef.TryGetTarget(out IProgressDialog target))
				{
					if (!target.IsShowing)
						return;

					// A zero total counts as done, which also avoids dividing by zero.
					if (progress.Total == 0)
					{
						target.PercentComplete = 100;
						return;
					}

					// Integer math truncates, e.g. 3 of 8 sent gives 37 percent.
					target.PercentComplete = 100 * progress.Transmitted / progress.Total;
				}
			});
		}

		private async Task<bool> TransmitAsync(IEnumerable<TransmissionRequest> workSteps, IProgress<IPropertyTransmissionProgress> progressReporter)
		{
			IEnumerable<MenuIndex> indices = workSteps.Select(w => w.Index);
			DeviceProperties properties = Lifecycle.Values
							.FilterToDeviceProperties(indices);
			LogSendProperties(properties);

			try
			{
				await Device.SetPropertiesForDeviceAsync(properties, progressReporter).ConfigureAwait(false);
			}
			catch (SetPropertyFailedException ex)
			{
				// The exception's index and value identify the failing menu; returning false
				// reports the failed transmission as the stage result.
				MenuValue value = new MenuValue((MenuIndex)ex.Index, ex.Value);
				await ShowFailureAlertAsync(value).ConfigureAwait(false);
				return false;
			}

			return true;
		}

		private Task ShowFailureAlertAsync(MenuValue value)
		{
			Menu menu = Lifecycle.MenuConcept.MenuAtIndex(value.Index);
			string message = _languageBinder.GetText("initial_menu_settings_transmit_failure", menu.Number, menu.Text);
			return _userDialogs.AlertAsync(message);
		}

		private void LogSendProperties(DeviceProperties properties)
		{
			StringBuilderWithFormatProvider builder = new StringBuilderWithFormatProvider(CultureInfo.InvariantCulture);
			builder.AppendFormat("Transferring {0} properties: ", properties.Count);
			// Only the first value of each property's set is logged, e.g. "Transferring 2
			// properties: 5=3; 7=12; ".
			foreach (KeyValuePair<byte, SortedSet<short>> property in properties)
			{
				builder.AppendFormat("{0}={1}; ", property.Key, property.Value.First());
			}

			_log.Debug(builder.ToString());
		}
	}
}
