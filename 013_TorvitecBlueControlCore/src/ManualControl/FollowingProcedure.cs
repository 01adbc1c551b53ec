/*
 * Runs one sequence event on a connected control unit and exposes its outcome as a task.
 * StartAsync takes the device's command lock, subscribes to the Bluetooth service's error,
 * sequence-state and system-info events, sends the command, then registers for cancellation.
 * Whichever of command error, device error, OK/ERROR state or cancellation comes first completes
 * the task through Complete, which also drops the subscriptions and releases the lock.
 * FollowingProcedureResult carries the outcome: success with an optional response, cancellation,
 * or a device error.
 */
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.App.Core.Disposables;
using MvvmCross.Logging;
using MvvmCross.WeakSubscription;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using System;
using System.Threading;
using System.Threading.Tasks;
using UTIL.StateReportHandling;
using IBluetoothService = SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IBluetoothService;

namespace Torvitec.BlueControl.Core.ManualControl
{
	public sealed class FollowingProcedure : SafeDisposable, IFollowingProcedure
	{
		/// <summary>
		/// Default menu value sent to the device when the caller gives none.
		/// </summary>
		public const short NoValue = -1;
		private readonly IAsyncDevice _device;
		private readonly DisposablesCollection _eventSubscriptions = new DisposablesCollection(false);
		private readonly IMvxLog _logger;
		private IBlueControlSystemInfo _controlResponse;
		/// <summary>
		/// Held from StartAsync until completion or disposal; while it is non-null, a second start
		/// is rejected.
		/// </summary>
		private IDisposable _processLock;
		private TaskCompletionSource<FollowingProcedureResult> _completion;

		public FollowingProcedure(IAsyncDevice device, IMvxLogProvider logProvider)
		{
			Guard.NotNull(device, nameof(device));
			Guard.NotNull(logProvider, nameof(logProvider));

			_device = device;
			_logger = logProvider.GetLogFor(this);
		}

		public Task<FollowingProcedureResult> Completion
		{
			get
			{
				if (_completion == null)
				{
					throw new InvalidOperationException("No learning trip has been started yet");
				}

				return _completion.Task;
			}
		}
		public async Task StartAsync(MenuNumber menuNumber, short menuValue = NoValue, CancellationToken cancellationToken = default)
		{
			if (_processLock != null)
			{
				throw new InvalidOperationException("Learning trip has already been started");
			}

			_logger.Info($"Performing sequence event {menuNumber}={menuValue}");
			_processLock = await _device.CommunicationLock.LockForCommand().ConfigureAwait(false);
			// Continuations run asynchronously so awaiting callers do not resume inside the
			// Bluetooth event handler that completes the task.
			_completion = new TaskCompletionSource<FollowingProcedureResult>(TaskCreationOptions.RunContinuationsAsynchronously);

			IBluetoothService bluetoothService = _device.UnderlyingDevice.BluetoothService;
			// Subscribing before the command is sent ensures no event it triggers is missed.
			_eventSubscriptions.Add(bluetoothService.WeakSubscribe<IBluetoothService, IBlueControlDeviceError>(nameof(bluetoothService.OnBlueControlDeviceErrorEvent), OnDeviceError));
			_eventSubscriptions.Add(bluetoothService.WeakSubscribe<IBluetoothService, SequenceEventState>(nameof(bluetoothService.OnBlueControlSequenceEventStateChanged), OnStateChanged));
			_eventSubscriptions.Add(bluetoothService.WeakSubscribe<IBluetoothService, IBlueControlSystemInfo>(nameof(bluetoothService.OnBlueControlSystemInfoEvent), OnControlResponse));
			bluetoothService.ExecuteSequenceEvent((byte)menuNumber, menuValue, null, OnCommandError);
			// An already-cancelled token runs the callback immediately and completes the task as
			// cancelled.
			cancellationToken.Register(OnCancellationRequested);
		}

		/// <summary>
		/// Only stores the latest system info; it reaches the result only if it arrives before the
		/// OK state.
		/// </summary>
		private void OnControlResponse(object sender, IBlueControlSystemInfo e) => _controlResponse = e;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// A still-pending task completes as Cancel; if it already completed, TrySetResult does
		/// nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_completion?.TrySetResult(FollowingProcedureResult.Cancel);
			_eventSubscriptions.Dispose();
			_processLock?.Dispose();
			_processLock = null;
		}

		private void OnCommandError(DeviceCommand deviceCommand, ErrorReport error)
		{
			_logger.Error($"OnCommandError({error.Code}, {error.Message})");
			Complete(c => c.TrySetException(new ErrorException(error)));
		}
		private void OnDeviceError(object sender, IBlueControlDeviceError error)
		{
			_logger.Error($"OnDeviceError({error.MainGroup}, {error.SubGroup})");
			var result = FollowingProcedureResult.FromError(error);
			Complete(c => c.TrySetResult(result));
		}
		private void OnStateChanged(object sender, SequenceEventState state)
		{
			_logger.Info($"OnStateChanged({state})");
			switch (state)
			{
				case SequenceEventState.OK:
					{
						FollowingProcedureResult result = _controlResponse != null ? FollowingProcedureResult.FromResponse(_controlResponse) : FollowingProcedureResult.Success;
						Complete(c => c.TrySetResult(result));
						// Clearing the stored response keeps it out of any later result.
						_controlResponse = null;
					}
					break;
				case SequenceEventState.ERROR:
					{
						// A bare ERROR state carries no group details, so it is reported as a
						// device error with main and sub group 0.
						var result = FollowingProcedureResult.FromError(new BlueControlDeviceErrorEventArgs(0, 0));
						Complete(c => c.TrySetResult(result));
					}
					break;
			}
		}

		private void OnCancellationRequested()
		{
			_logger.Debug($"OnCancellationRequested");
			Complete(c => c.TrySetCanceled());
		}

		/// <summary>
		/// Returns silently before StartAsync; otherwise the Try* completers let the first outcome
		/// win and later ones do nothing.
		/// </summary>
		private void Complete(Action<TaskCompletionSource<FollowingProcedureResult>> completer)
		{
			if (_completion == null)
			{
				return;
			}

			completer(_completion);
			_eventSubscriptions.Dispose();
			_processLock?.Dispose();
			_processLock = null;
		}
	}

	/// <summary>
	/// Successful is true for Success and FromResponse, Canceled only for Cancel; FromError leaves
	/// both false, which callers read as a fault with Error set.
	/// </summary>
	public class FollowingProcedureResult
	{
		public static FollowingProcedureResult Success => new FollowingProcedureResult
		{
			Successful = true
		};
		public static FollowingProcedureResult Cancel => new FollowingProcedureResult
		{
			Canceled = true
		};

		public bool Successful { get; private set; }
		public bool Canceled { get; private set; }
		public IBlueControlDeviceError Error { get; }
		public IBlueControlSystemInfo Response { get; }
		public static FollowingProcedureResult FromError(IBlueControlDeviceError error) => new FollowingProcedureResult(error);
		public static FollowingProcedureResult FromResponse(IBlueControlSystemInfo response) => new FollowingProcedureResult(response);

		private FollowingProcedureResult()
		{
		}

		private FollowingProcedureResult(IBlueControlSystemInfo response) : this()
		{
			Guard.NotNull(response, nameof(response));
			Response = response;
			Successful = true;
		}

		private FollowingProcedureResult(IBlueControlDeviceError error)
		{
			Guard.NotNull(error, nameof(error));
			Error = error;
		}
	}
}
