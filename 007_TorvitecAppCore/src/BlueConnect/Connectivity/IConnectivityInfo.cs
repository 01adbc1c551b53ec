using System;
using System.ComponentModel;

namespace Torvitec.App.Core.BlueConnect.Connectivity
{
    /// <summary>
    ///	Indicating if the device is available (i.e. connected) or unavailable (i.e. disconencted)
    /// </summary>
    public interface IConnectivityInfo : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Indicating if the device is available (i.e. connected) or unavailable (i.e. disconencted)
        /// </summary>
        bool IsConnected { get; }
    }
}
