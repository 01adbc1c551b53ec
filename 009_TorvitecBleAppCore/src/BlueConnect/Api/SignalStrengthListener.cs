/*
 * Relays signal strength changes of selected devices through a single SignalStrengthChanged event.
 * Ids are registered in _listeningTo, and a per-device weak event subscription kept in
 * _subscriptions delivers the changes. The messenger's proximity messages add or drop that
 * subscription for registered ids whose connected device the scanner can find. Every path takes
 * the _listeningTo lock before the _subscriptions lock, or takes only the latter; keep that order
 * to avoid deadlocks. Dispose releases the messenger subscriptions held in _disposables.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.WeakSubscription;
using Torvitec.BleApp.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api;

namespace Torvitec.BleApp.Core.BlueConnect.Api
{
    public class SignalStrengthListener : IDisposable
    {
        #region Fields

        private readonly IDeviceScannerService _deviceScannerService;

        private readonly DisposablesCollection _disposables = new DisposablesCollection(false);

        /// <summary>
        /// Ids the caller asked to follow; proximity messages for any other id are ignored. The set
        /// is locked on itself because the messenger handlers run on thread-pool threads.
        /// </summary>
        private readonly HashSet<Guid> _listeningTo = new HashSet<Guid>();
        /// <summary>
        /// One weak subscription per device id, kept so it can be disposed when the device object
        /// is replaced, leaves proximity, or is no longer followed.
        /// </summary>
        private readonly Dictionary<Guid, MvxWeakEventSubscription<IDevice, Int32>> _subscriptions = new Dictionary<Guid, MvxWeakEventSubscription<IDevice, Int32>>();
        private readonly ILogger _logger;
        #endregion

        #region Events

        public event EventHandler<DeviceSignalStrengthEventArgs> SignalStrengthChanged;

        #endregion

        #region Constructors

        public SignalStrengthListener(IDeviceScannerService deviceScannerService,
            IMvxMessenger messageBus, ILogger logger)
        {
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(logger, nameof(logger));

            _deviceScannerService = deviceScannerService;

            // Both proximity handlers are delivered on thread-pool threads, so they may run
            // concurrently with each other and with the public methods.
            _disposables.Add(messageBus.SubscribeOnThreadPoolThread<ApplianceInProximityMessage>(OnApplianceInProximityMessage));

            _disposables.Add(messageBus.SubscribeOnThreadPoolThread<ApplianceLeftProximityMessage>(OnApplianceLeftProximityMessage));

            _logger = logger;
        }
        #endregion


        #region Public Method/s

        /// <summary>
        /// Only records the id; no subscription exists until an in-proximity message arrives for it
        /// and the scanner returns a connected device.
        /// </summary>
        public void ListenTo(Guid deviceId)
        {
            Guard.NotEmpty(deviceId, nameof(deviceId));

            lock (_listeningTo)
            {
                _listeningTo.Add(deviceId);
            }
        }

        public void ListenTo(IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            device.EnsureNotEmpty();

            // Registers the id and subscribes right away, so a device that is already connected
            // reports changes without waiting for a proximity message.
            ListenTo(device.DeviceId);
            SubscribeTo(device);
        }

        public void StopListeningTo(Guid deviceId)
        {
            Guard.NotEmpty(deviceId, nameof(deviceId));

            lock (_listeningTo)
            {
                _listeningTo.Remove(deviceId);
            }
        }

        public void StopListeningTo(IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            device.EnsureNotEmpty();

            StopListeningTo(device.DeviceId);
            UnsubscribeFrom(device);
        }

        #endregion

        #region Private Method/s

        private void SubscribeTo(IDevice device)
        {
            Guid deviceId = device.DeviceId;

            lock (_subscriptions)
            {
                // A second subscription for the same id, for example from a new device object,
                // replaces the first one instead of producing doubled events.
                Boolean hasSubscription = _subscriptions.ContainsKey(deviceId);
                if (hasSubscription)
                {
                    _subscriptions[deviceId].Dispose();
                    _logger.LogTrace($"Updating signal strength listener for device with id {deviceId}");
                }

                // The subscription is weak and made by event name, so the device does not keep
                // this listener alive; disposing the stored subscription detaches it.
                _subscriptions[deviceId] = device.WeakSubscribe<IDevice, int>(nameof(device.OnSignalStrengthChanged), OnDeviceSignalStrengthChanged);

                // The current value is pushed at once only on replacement, so listeners see the
                // new device object's strength; a first subscription waits for the next change.
                if (hasSubscription)
                {
                    FireDeviceSignalStrengthChanged(device, device.SignalStrength);
                }
            }
        }

        private void UnsubscribeFrom(IDevice device)
        {
            Guid deviceId = device.DeviceId;

            lock (_subscriptions)
            {
                if (!_subscriptions.ContainsKey(deviceId))
                {
                    return;
                }

                _subscriptions[deviceId].Dispose();
                _subscriptions.Remove(deviceId);
            }
        }

        #endregion

         #region Event Handler
         private void OnApplianceInProximityMessage(ApplianceInProximityMessage message)
         {
            Guid id = message.Appliance.DeviceId;

            lock (_listeningTo)
            {
                if (!_listeningTo.Contains(id))
                {
                    return;
                }

                // Only a device the scanner reports as connected can be subscribed. If none is
                // found, the id stays registered and waits for the next message.
                var connectedDevice = _deviceScannerService.ConnectedDeviceById(id);
                if (connectedDevice != null)
                {
                    SubscribeTo(connectedDevice);
                }
            }
         }

         private void OnApplianceLeftProximityMessage(ApplianceLeftProximityMessage message)
         {
            Guid id = message.Appliance.DeviceId;
            
            lock (_listeningTo)
            {
                if (!_listeningTo.Contains(id))
                {
                    return;
                }

                var connectedDevice = _deviceScannerService.ConnectedDeviceById(id);
                if (connectedDevice != null)
                {
                    UnsubscribeFrom(connectedDevice);
                }
            }
         }

         private void OnDeviceSignalStrengthChanged(object sender, Int32 signalStrength)
        {
            // Events from senders that are not an IDevice are dropped, because the event args need
            // the device.
            if (sender is not IDevice device) {
                return;
            }

            FireDeviceSignalStrengthChanged(device, signalStrength);
        }
        #endregion

        private void FireDeviceSignalStrengthChanged(IDevice device, Int32 signalStrength)
        {
            Guard.NotNull(device, nameof(device));

            // A failing listener is logged rather than thrown, so it cannot break the device event
            // or the proximity handler that triggered this call.
            try
            {
                SignalStrengthChanged?.Invoke(this, new DeviceSignalStrengthEventArgs(device, signalStrength));
            }
            catch (Exception e)
            {
                _logger.LogError($"A listener for {nameof(SignalStrengthChanged)} failed when firing for device {device.DeviceId}: {e.FullMessage()}");
            }
        }

        #region Dispose
        public void Dispose()
        {
            _disposables.Dispose();
        }
        #endregion
    }
}
