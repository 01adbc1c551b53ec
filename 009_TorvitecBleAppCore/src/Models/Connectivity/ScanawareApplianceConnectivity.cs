/*
 * Exposes an appliance's connectivity through one of two inner objects: a live tracking instance
 * while a device scan runs, and a static snapshot while scanning is stopped. Scan-state messages
 * from the messenger drive the switch. Melt selects the tracking instance, and Freeze first copies
 * the tracking values into the snapshot. Reads and writes go to whichever instance is current, and
 * that instance's PropertyChanged events are re-raised with this object as the sender. The wrapper
 * starts on the tracking instance.
 */
namespace Torvitec.BleApp.Core.Models.Connectivity
{
    using System;
    using System.ComponentModel;

    using Torvitec.App.Core.BlueConnect;
    using Torvitec.App.Core.BlueConnect.Api;
    using Torvitec.Core;
    using Torvitec.BleApp.Core.Messages;

    using MvvmCross.Plugin.Messenger;

    public class ScanawareApplianceConnectivity : IFreezableApplianceConnectivity
    {
        #region Fields

        /// <summary>
        /// Disposed in Dispose to end the scan-state subscription.
        /// </summary>
        private readonly IDisposable _deviceScanStateChangeMessageSubscription;

        private TrackingApplianceConnectivity _trackingInstance;

        private StaticApplianceConnectivity _staticInstance;

        /// <summary>
        /// Once the constructor has run, this is either _trackingInstance or _staticInstance;
        /// Freeze and Melt compare it by reference.
        /// </summary>
        private IApplianceConnectivity _current;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Ctor

        public ScanawareApplianceConnectivity(
            TrackingApplianceConnectivity trackingInstance,
            StaticApplianceConnectivity staticInstance,
            IMvxMessenger messageBus)
        {
            Guard.NotNull(trackingInstance, nameof(trackingInstance));
            Guard.NotNull(staticInstance, nameof(staticInstance));
            Guard.NotNull(messageBus, nameof(messageBus));

            _trackingInstance = trackingInstance;
            _staticInstance = staticInstance;

            this._deviceScanStateChangeMessageSubscription =
                messageBus.Subscribe<DeviceScanStateChangeMessage>(this.OnDeviceScanStateChanged);

            // Until the first scan-state message arrives, the live tracking values are exposed.
            SetCurrentInstance(_trackingInstance);
        }

        #endregion

        #region IApplianceConnectivity implementation

        public bool IsConnected => _current.IsConnected;

        public GateState GateState
        {
            get => _current.GateState;
            set
            {
                _current.GateState = value;
                // Raised after every set, whether or not the value changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GateState)));
            }
        }

        public BatteryStateModel BatteryStateModel
        {
            get => _current.BatteryStateModel;
            set
            {
                _current.BatteryStateModel = value;
                // Like GateState, the event is raised on every set.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BatteryStateModel)));
            }
        }

        public void Freeze()
        {
            // Already frozen: returning here keeps the first snapshot instead of overwriting it
            // with later tracking values.
            if (_current == _staticInstance)
            {
                return;
            }

            // IsConnected, gate and battery state are copied into the snapshot.
            _staticInstance.IsConnected = _trackingInstance.IsConnected;
            _staticInstance.GateState = _trackingInstance.GateState;
            _staticInstance.BatteryStateModel = _trackingInstance.BatteryStateModel;
            // The values are copied while the snapshot's events are not yet forwarded, so
            // subscribers get no notifications for the copy. The switch itself raises none either.
            SetCurrentInstance(_staticInstance);

            // The tracking instance is told to freeze only after the snapshot has taken its
            // values.
            _trackingInstance.Freeze();
        }

        public void Melt()
        {
            if (_current == _trackingInstance)
            {
                return;
            }

            // Nothing is copied back from the snapshot, so values assigned while frozen are not
            // carried over to the tracking instance.
            SetCurrentInstance(_trackingInstance);
            _trackingInstance.Melt();
        }

        #endregion

        #region Message-Handling

        public void Dispose()
        {
            // Only the subscription and the forwarding handler are released; the inner instances
            // are not disposed here.
            _deviceScanStateChangeMessageSubscription?.Dispose();
            if (_current != null)
            {
                _current.PropertyChanged -= OnPropertyChanged;
            }
        }

        private void OnDeviceScanStateChanged(DeviceScanStateChangeMessage message)
        {
            // True exposes live data; false freezes the last tracked values.
            if (message.IsScanning)
            {
                Melt();
            }
            else
            {
                Freeze();
            }
        }

        #endregion

        #region Other

        private void SetCurrentInstance(IApplianceConnectivity instance)
        {
            // Detaching first stops the previous instance from forwarding events after the switch.
            if (_current != null)
            {
                _current.PropertyChanged -= OnPropertyChanged;
            }

            _current = instance;
            _current.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        #endregion
    }
}
