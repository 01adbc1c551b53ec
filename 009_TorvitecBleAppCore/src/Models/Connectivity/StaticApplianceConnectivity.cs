/*
 * Holds connectivity values that change only when they are assigned, and serves as a fixed
 * snapshot. Each setter goes through MvvmCross SetProperty, which stores the value and raises
 * PropertyChanged only when it differs from the stored one.
 */
namespace Torvitec.BleApp.Core.Models.Connectivity
{
    using Torvitec.App.Core.BlueConnect;
    using Torvitec.App.Core.BlueConnect.Api;

    using MvvmCross.ViewModels;

    public class StaticApplianceConnectivity : MvxNotifyPropertyChanged, IApplianceConnectivity
    {
        private bool _isConnected;

        private GateState _gateState;

        private BatteryStateModel _batteryStateModel;

        #region Ctor

        /// <summary>
        /// Defaults to disconnected; gate and battery state start at their type defaults.
        /// </summary>
        public StaticApplianceConnectivity(bool isConnected = false)
        {
            this.IsConnected = isConnected;
        }

        #endregion

        #region IApplianceConnectivity implementation

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public GateState GateState
        {
            get => _gateState;
            set => SetProperty(ref _gateState, value);
        }

        public BatteryStateModel BatteryStateModel
        {
            get => _batteryStateModel;
            set => SetProperty(ref _batteryStateModel, value);
        }

        #endregion

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
