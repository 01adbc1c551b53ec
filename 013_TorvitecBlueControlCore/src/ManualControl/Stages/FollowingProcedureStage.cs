/*
 * Pipeline stage that runs following-procedure requests on the device one after another and stops
 * at the first failure. For each request it shows a presentation, starts the procedure through the
 * context, awaits its completion and records the result in the payload. On a device error or
 * exception it waits until the device reports the ERROR sequence state, then offers a retry
 * dialog; retry reruns the same request while keeping the presentation. A lost connection aborts
 * that wait, closes the presentation, disposes the running procedure, and waits for ExecuteAsync
 * to finish its cleanup.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.BlueControl.Core.ManualControl.Presentations;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.Pipelining.Stages;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using TaskCompletionSource = Torvitec.Core.Threading.Tasks.TaskCompletionSource;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.App.Core.BlueConnect.Api.Model;
using MvvmCross.Base;
using MvvmCross.Localization;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.ManualControl.Stages
{
	public class FollowingProcedureStage : BaseDeviceStage<FollowingProcedureRequest>
	{
		private readonly IUserDialogs _userDialogs;
		private readonly IMvxLanguageBinder _languageBinder;
		private readonly IWarningInformationMapper _warningInformationMapper;
		private readonly IConnectionAwareContext _context;
		private readonly ConnectionLostViewModel _connectionLostViewModel;
		/// <summary>
		/// Completed with true when the device reports ERROR after a fault, or with false when the
		/// connection is lost.
		/// </summary>
		private TaskCompletionSource<bool> _acknowledgeErrorCompletionSource;
		/// <summary>
		/// Set when ExecuteAsync finishes so the disconnect handler can wait for cleanup.
		/// </summary>
		private TaskCompletionSource _executionCompletionSource;
		private IFollowingProcedure _currentFollowingProcedure;
		private LearningTripProcessPresentation _presentation;
		private DevicePayload _currentPayload;

		public FollowingProcedureStage(IMenuLifecycle menuLifecycle, IAsyncDevice device, IConnectionAwareContext context, IUserDialogs userDialogs, IMvxLanguageBinder languageBinder, IWarningInformationMapper warningInformationMapper, ConnectionLostViewModel connectionLostViewModel) : base(menuLifecycle, device)
		{
			Guard.NotNull(context, nameof(context));
			Guard.NotNull(userDialogs, nameof(userDialogs));
			Guard.NotNull(languageBinder, nameof(languageBinder));
			Guard.NotNull(warningInformationMapper, nameof(warningInformationMapper));
			Guard.NotNull(connectionLostViewModel, nameof(connectionLostViewModel));

			_context = context;
			_userDialogs = userDialogs;
			_languageBinder = languageBinder;
			_warningInformationMapper = warningInformationMapper;
			_connectionLostViewModel = connectionLostViewModel;
		}

		protected override async Task<bool> ExecuteAsync(DevicePayload payload, IEnumerable<FollowingProcedureRequest> requests)
		{
			_currentPayload = payload;

			// The disconnect handler is attached only for one execution and removed in finally.
			_connectionLostViewModel.SubscribeDisconnectHandler(HandleConnectionLost);
			_executionCompletionSource = new TaskCompletionSource();

			try
			{
				bool success = await ExecuteFollowingSequences(requests).ConfigureAwait(false);
				return success;
			}
			finally
			{
				_currentPayload = null;
				_connectionLostViewModel.UnsubscribeDisconnectHandler(HandleConnectionLost);
				// Signalled in finally even on exceptions, so a waiting HandleConnectionLost is
				// released.
				_executionCompletionSource.SetResult();
			}
		}

		/// <summary>
		/// Each request gets its own presentation; a false result ends the loop, so later requests
		/// are skipped.
		/// </summary>
		protected virtual async Task<bool> ExecuteFollowingSequences(IEnumerable<FollowingProcedureRequest> requests)
		{
			bool success = true;
			foreach (FollowingProcedureRequest request in requests)
			{
				LearningTripProcessPresentation presentation = PresentationFor(request);
				bool wasSuccess = success;
				bool result = await PerformLearningTripProcessAsync(request, presentation).ConfigureAwait(false);
				success = wasSuccess && result;
				if (!success)
				{
					break;
				}
			}

			return success;
		}

		protected virtual async Task<bool> PerformLearningTripProcessAsync(FollowingProcedureRequest request, LearningTripProcessPresentation presentation = null)
		{
			// A procedure already in flight counts as success, and no second one is started.
			if (_currentFollowingProcedure != null)
			{
				return true;
			}

			// Only a presentation passed in while none is shown gets displayed; retries pass none
			// and keep the existing one.
			if (_presentation == null && presentation != null)
			{
				_presentation = presentation;
				await _presentation.ShowAsync().ConfigureAwait(false);
			}

			try
			{
				_currentFollowingProcedure = await _context.StartFollowingProcedureAsync(request.TargetProcedureNumber, request.Value).ConfigureAwait(false);
			}
			catch
			{
				await ClosePresentationAsync().ConfigureAwait(false);
				throw;
			}

			try
			{
				FollowingProcedureResult result = await _currentFollowingProcedure.Completion.ConfigureAwait(false);

				// The result is recorded in the payload for every outcome, including cancel and
				// error.
				_currentPayload.AddResult(result);
				_currentFollowingProcedure = null;

				if (result.Successful)
				{
					return await ClosePresentationWithResultAsync(true).ConfigureAwait(false);
				}

				if (result.Canceled)
				{
					return await ClosePresentationWithResultAsync(false).ConfigureAwait(false);
				}

				// Neither successful nor cancelled means a device error; e.g. main group 3 with
				// sub group 2 ends the message in "(3.2)".
				var deviceError = result.Error;
				WarningInformation warning = await _warningInformationMapper.MapAsync(_context.Device.GetControl(), deviceError.MainGroup, deviceError.SubGroup, DateTimeOffset.Now).ConfigureAwait(false);
				var message = $"{warning.MainGroup.Description}. {warning.SubGroup.Description} ({warning.MainGroup.Number}.{warning.SubGroup.Number})";
				return await OnLearningTripFaultedAsync(request, message).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				_currentFollowingProcedure = null;
				string message = _languageBinder.GetText("menu_manual_control_failed", e.Message);
				return await OnLearningTripFaultedAsync(request, message).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// This stage always runs.
		/// </summary>
		public override bool NeedsExecute => true;

		/// <summary>
		/// Cancelling is allowed only while no procedure runs; otherwise the user is told it cannot
		/// be cancelled and false is returned.
		/// </summary>
		public override Task<bool> TryCancelAsync()
		{
			if (_currentFollowingProcedure == null)
			{
				return Task.FromResult(true);
			}

			_userDialogs.Alert(Strings.MenuManualControlUncancellableMessage, Strings.MenuManualControlUncancellableTitle);
			return Task.FromResult(false);
		}

		protected virtual async Task<bool> OnLearningTripFaultedAsync(FollowingProcedureRequest request, string message)
		{
			IBluetoothService bluetoothService = Device.UnderlyingDevice.BluetoothService;
			// Removing before adding leaves exactly one handler attached even if an earlier fault
			// left one behind.
			bluetoothService.OnBlueControlSequenceEventStateChanged -= new EventHandler<SequenceEventState>(OnStateChanged);
			bluetoothService.OnBlueControlSequenceEventStateChanged += new EventHandler<SequenceEventState>(OnStateChanged);

			// A fresh source for each fault, so an earlier acknowledgment cannot satisfy this one.
			_acknowledgeErrorCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

			bool acknowledgeLoopClosed;
			// The loading hint stays up until the device reports ERROR or the connection is lost.
			using (IDisposable _ = ShowAcknowledgeErrorHint())
			{
				acknowledgeLoopClosed = await AwaitErrorAcknowledge().ConfigureAwait(false);
			}

			bluetoothService.OnBlueControlSequenceEventStateChanged -= new EventHandler<SequenceEventState>(OnStateChanged);

			// Acknowledged => make sure the control loop has been closed, i.e. the error has been reset
			return acknowledgeLoopClosed && await ShowRetryDialog(request, message).ConfigureAwait(false);
		}

		private IDisposable ShowAcknowledgeErrorHint()
		{
			string hint = Strings.MenuManualControlAcknowledgeErrorWaiting;
			return _userDialogs.Loading(hint);
		}

		/// <summary>
		/// Retry runs PerformLearningTripProcessAsync again with no new presentation; cancel closes
		/// the presentation and reports failure.
		/// </summary>
		private async Task<bool> ShowRetryDialog(FollowingProcedureRequest request, string message)
		{
			var confirmOptions = new ConfirmConfig
			{
				Title = Strings.MenuManualControlFailedTitle,
				Message = message + "\n\n" + Strings.MenuManualControlFailedMessage,
				OkText = Strings.CommonRetry,
				CancelText = Strings.MenuManualControlCancel,
			};
			if (await _userDialogs.ConfirmAsync(confirmOptions).ConfigureAwait(false))
			{
				// "Retry" has been selected => restart learning trip process
				return await PerformLearningTripProcessAsync(request).ConfigureAwait(false);
			}

			await ClosePresentationAsync().ConfigureAwait(false);
			return false;
		}

		/// <summary>
		/// Only the ERROR state counts as the device acknowledging the fault.
		/// </summary>
		private void OnStateChanged(object sender, SequenceEventState e)
		{
			if (e == SequenceEventState.ERROR)
			{
				_acknowledgeErrorCompletionSource.TrySetResult(true);
			}
		}

		/// <summary>
		/// Throws if called before any fault has created the source.
		/// </summary>
		private Task<bool> AwaitErrorAcknowledge()
		{
			if (_acknowledgeErrorCompletionSource == null)
			{
				throw new InvalidOperationException("No error to be acknowledged");
			}

			return _acknowledgeErrorCompletionSource.Task;
		}

		private async Task ClosePresentationAsync()
		{
			if (_presentation != null)
			{
				await _presentation.DisposeAsync().ConfigureAwait(false);
				_presentation = null;
			}
		}

		/// <summary>
		/// Automatic requests show a loading dialog; others navigate to the request's target menu.
		/// </summary>
		private LearningTripProcessPresentation PresentationFor(FollowingProcedureRequest request)
		{
			if (request.ExecutionKind == ExecutionKind.Automatic)
			{
				return new LoadingDialogPresentation(_userDialogs);
			}

			return new ManualInputPresentation(_context, request.TargetMenuIndex);
		}

		private async Task HandleConnectionLost(DeviceDisconnectedEventArgs args)
		{
			// Releases a pending acknowledgment wait with false, so the fault path ends without
			// the retry dialog.
			_acknowledgeErrorCompletionSource?.TrySetResult(false);
			await ClosePresentationAsync().ConfigureAwait(false);

			// Disposing a FollowingProcedure completes its task as cancelled, which ends the
			// awaited step.
			_currentFollowingProcedure.DisposeIfDisposable();

			// Wait until this execution is cleaned up before forwarding the disconnection down
			await _executionCompletionSource.Task.ConfigureAwait(false);
		}

		private async Task<bool> ClosePresentationWithResultAsync(bool followingProcedureResult)
		{
			await ClosePresentationAsync().ConfigureAwait(false);
			return followingProcedureResult;
		}
	}
}
