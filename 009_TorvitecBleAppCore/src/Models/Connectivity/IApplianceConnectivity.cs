namespace Torvitec.BleApp.Core.Models.Connectivity
{
    using System;
    using System.ComponentModel;

    using Torvitec.App.Core.BlueConnect;
    using Torvitec.App.Core.BlueConnect.Api;

    /// <summary>
    /// Defines the connectivity state of a Appliance.
    /// </summary>
    public interface IApplianceConnectivity : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the Appliance is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets or sets the most recent <see cref="GateState"/>. 
        /// </summary>
        GateState GateState { get; set; }

        /// <summary>
        /// Latest battery state reported for the appliance. It is settable like GateState, and
        /// listeners learn of new values through PropertyChanged.
        /// </summary>
        BatteryStateModel BatteryStateModel { get; set; }
    }
}
