/*
 * Opens a connection to one device, found by a lookup delegate over the device explorer that
 * either reads scanned code content or finds the device by id. OpenConnectionAsync first runs the
 * lookup directly. If that finds nothing, it starts a discovery session, waits until any device is
 * reported or DeviceDiscoveryTimeout passes, and runs the lookup once more. Failures are mapped to
 * the app's own exception types. With OpenReconnectable set, the first connection is wrapped in a
 * ReconnectableDeviceConnection that keeps a copy of this factory for later reconnects.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.WeakSubscription;
using Nito.AsyncEx;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection
{
	public class DeviceConnectionFactory : IDeviceConnectionFactory
	{
		public static IDeviceConnectionFactory ForDeviceFromCodeScan(IDeviceExplorerProvider provider,
		                                                             string scanResultContent)
		{
			Guard.NotNull(provider, nameof(provider));

			return ForDeviceFromCodeScan(provider.DeviceExplorer, provider.Discovery, scanResultContent);
		}

		public static IDeviceConnectionFactory ForDeviceFromCodeScan(IDeviceExplorer deviceExplorer,
		                                                             IDeviceDiscovery discovery,
		                                                             string scanResultContent)
		{
			Guard.NotNull(deviceExplorer, nameof(deviceExplorer));
			Guard.NotNull(discovery, nameof(discovery));
			Guard.NotNull(scanResultContent, nameof(scanResultContent));

			// Ensure the content is good
			try
			{
				// The validator and a trial lookup both run now, so malformed content fails here
				// as InvalidCodeException rather than on opening; the lookup's result is
				// discarded.
				ConnectionCodeValidator.EnsureIsValid(scanResultContent);

				deviceExplorer.GetDeviceFromCodeScanWithoutNewBLEScan(scanResultContent);
			}
			catch (FormatException ex)
			{
				throw new InvalidCodeException("The given scan result content is not valid", ex);
			}

			// The delegate repeats the lookup on every attempt, so a device that turns up through
			// later discovery can still be found.
			return new DeviceConnectionFactory(deviceExplorer, discovery,
			                                   e => e.GetDeviceFromCodeScanWithoutNewBLEScan(scanResultContent));
		}

		public static IDeviceConnectionFactory ForDeviceId(IDeviceExplorerProvider provider, Guid deviceId)
		{
			Guard.NotNull(provider, nameof(provider));

			return ForDeviceId(provider.DeviceExplorer, provider.Discovery, deviceId);
		}

		public static IDeviceConnectionFactory ForDeviceId(IDeviceExplorer deviceExplorer,
		                                                   IDeviceDiscovery discovery,
		                                                   Guid deviceId)
		{
			return new DeviceConnectionFactory(deviceExplorer, discovery, e => e.DeviceById(deviceId));
		}

		private readonly IDeviceExplorer _deviceExplorer;
		private readonly IDeviceDiscovery _discovery;
		/// <summary>
		/// Auto-reset: Set releases one waiter, or stays set until the next wait consumes it, so a
		/// find reported before the wait begins is not lost.
		/// </summary>
		private readonly AsyncAutoResetEvent _deviceFoundSignal = new AsyncAutoResetEvent();
		private readonly Func<IDeviceExplorer, IDevice> _deviceAccessor;

		/// <summary>
		/// Counts from the start of the call, but only the wait for a discovery event observes it;
		/// the connect calls get no token.
		/// </summary>
		public TimeSpan DeviceDiscoveryTimeout { get; set; } = TimeSpan.FromSeconds(10);
		public bool OpenReconnectable { get; set; } = true;

		private DeviceConnectionFactory(IDeviceExplorer deviceExplorer,
		                               IDeviceDiscovery discovery,
		                               Func<IDeviceExplorer, IDevice> deviceAccessor)
		{
			Guard.NotNull(deviceExplorer, nameof(deviceExplorer));
			Guard.NotNull(discovery, nameof(discovery));
			Guard.NotNull(deviceAccessor, nameof(deviceAccessor));

			_deviceExplorer = deviceExplorer;
			_discovery = discovery;
			_deviceAccessor = deviceAccessor;
		}

		public async Task<IDeviceConnection> OpenConnectionAsync(CancellationToken cancellationToken = default)
		{
			// From here cancellationToken is the linked token, which either the caller or the
			// timeout can cancel.
			cancellationToken = CombineWithTimeout(cancellationToken, out var timeoutToken);

			try
			{
				if (TryOpenConnection(out var connectionOpener))
				{
					return await connectionOpener.ConfigureAwait(false);
				}

				// A find left over from an earlier attempt would end the wait below at once.
				if (_deviceFoundSignal.IsSet)
				{
					_deviceFoundSignal.Wait();
				}

				// Declared with using inside the try block, so discovery and the subscription stay
				// active through the second connect and end when the block exits.
				using var discoverer = _discovery.StartDiscovery();
				using var deviceFoundSubscription = SubscribeDeviceFound(discoverer);

				// Any found device ends the wait, not only the wanted one. For example, if an
				// unrelated device is reported first, the single retry below finds nothing and the
				// method ends in DeviceNotFoundException.
				await _deviceFoundSignal.WaitAsync(cancellationToken).ConfigureAwait(false);

				if (TryOpenConnection(out connectionOpener))
				{
					return await connectionOpener.ConfigureAwait(false);
				}
			}
			catch (OperationCanceledException) when (timeoutToken.IsCancellationRequested)
			{
				throw new DeviceNotFoundException("Unable to find the device");
			}
			catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
			{
				// Cancelled by the caller's own token.
				throw;
			}
			catch (FormatException ex)
			{
				throw new InvalidCodeException("The given scan result content is not valid", ex);
			}
			catch (Exception ex)
			{
				throw new InvalidDeviceConnectionException("Unable to open a device connection", ex);
			}

			// Reached only when a device was reported but the lookup still found nothing.
			throw new DeviceNotFoundException("Unable to find the device");
		}

		private CancellationToken CombineWithTimeout(CancellationToken cancellationToken,
		                                             out CancellationToken timeoutToken)
		{
			timeoutToken = new CancellationTokenSource(DeviceDiscoveryTimeout).Token;

			return CancellationTokenSource.CreateLinkedTokenSource(timeoutToken, cancellationToken).Token;
		}

		private IDisposable SubscribeDeviceFound(IDeviceDiscoverer discoverer)
		{
			// Subscribes by event name through MvvmCross weak subscription, so the discoverer
			// holds no strong reference to this factory; disposing the result detaches the
			// handler.
			return discoverer.WeakSubscribe<IDeviceDiscoverer, DeviceEventArgs>(nameof(discoverer.DeviceFound),
			                                                                   OnDeviceFound);
		}

		private void OnDeviceFound(object sender, DeviceEventArgs e)
		{
			_deviceFoundSignal.Set();
		}

		private bool TryOpenConnection(out Task<IDeviceConnection> connectionOpener)
		{
			if (TryGetDevice(out var device))
			{
				if (OpenReconnectable)
				{
					connectionOpener = DoOpenReconnectableConnectionAsync(device);
				}
				else
				{
					connectionOpener = DoOpenConnectionAsync(device);
				}

				return true;
			}

			connectionOpener = null;

			return false;
		}

		private bool TryGetDevice(out IDevice device)
		{
			device = _deviceAccessor(_deviceExplorer);

			// Both null and the Device.Empty instance count as not found.
			return !(device is null || ReferenceEquals(device, Device.Empty));
		}

		private async Task<IDeviceConnection> DoOpenReconnectableConnectionAsync(IDevice device)
		{
			var firstConnection = await DoOpenConnectionAsync(device).ConfigureAwait(false);

			// The copy shares the explorer, discovery and lookup, but it has its own signal and
			// OpenReconnectable turned off, so reconnects yield plain connections instead of
			// nested wrappers.
			return new ReconnectableDeviceConnection(new DeviceConnectionFactory(_deviceExplorer, _discovery, _deviceAccessor)
			                                         {
				                                         OpenReconnectable = false,
			                                         }, firstConnection);
		}

		private static Task<IDeviceConnection> DoOpenConnectionAsync(IDevice device)
		{
			Guard.NotNull(device, nameof(device));

			return device.WrapAsync().ConnectAsync();
		}
	}
}
