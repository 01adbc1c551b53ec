using System;
using System.Collections.Generic;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Interfaces
{

  /// <summary>
  /// Discovery is bounded by ScanTimeout, and OnScanTimeoutElapsed signals its end. Connect,
  /// disconnect and failed-connect outcomes share one argument type.
  /// </summary>
  public interface IExchangeManager
  {

    /// <summary>
    /// Settable, so a new value can be applied before calling StartDiscovery.
    /// </summary>
    TimeSpan ScanTimeout { get; set; }

    bool IsScanning { get; }

    IList<IExchangeDevice> DiscoveredDevices { get; }

    IList<IExchangeDevice> ConnectedDevices { get; }

    event EventHandler<ExchangeDeviceDiscoveredEventArgs> OnDeviceDiscovered;

    event EventHandler<ExchangeDeviceConnectionEventArgs> OnDeviceFailedToConnect;

    event EventHandler<ExchangeDeviceConnectionEventArgs> OnDeviceConnected;

    event EventHandler<ExchangeDeviceConnectionEventArgs> OnDeviceDisconnected;

    event EventHandler OnScanTimeoutElapsed;



    /// <summary>
    /// Starts the discovery.
    ///   </summary>
    ///   <param name="uris">Uris to scan for capable devices.
    ///   </param>
    void StartDiscovery(Uri[] uris);


    /// <summary>
    /// Stops the discovery.
    ///   </summary>
    void StopDiscovery();


    /// <summary>
    /// Connects to device.
    ///   </summary>
    ///   <param name="device">Device.
    ///   </param>
    void ConnectToDevice(IExchangeDevice device);


    /// <summary>
    /// Disconnect the specified device.
    ///   </summary>
    ///   <param name="device">Device.
    ///   </param>
    void Disconnect(IExchangeDevice device);
  }
}
