using System;
using System.Collections.Generic;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Interfaces
{

  /// <summary>
  /// Connection state is exposed through IsConnected. Found data objects are announced through
  /// OnExchangeObjectDiscovered.
  /// </summary>
  public interface IExchangeDevice
  {

    /// <summary>
    /// One event is raised per exchange data object found by DiscoverExchangeDataObjects.
    /// </summary>
    event EventHandler<ExchangeObjectDiscoveredEventArgs> OnExchangeObjectDiscovered;


    // Display name under which it can be identified
    string Host { get; }


    // Uri that shows the region on which the ExchangeService can be adressed.
    Uri CompleteUri { get; }


    // This shows what services are provided.
    IList<IExchangeDataObject> ExchangeDataObject { get; }


    /// <summary>
    /// Discoveries the exchange abstractions.
    /// </summary>
    /// <param name="serviceUri">
    ///   Filter the host by the passed storage uri.
    ///   </param>
    void DiscoverExchangeDataObjects(Uri serviceUri);


    /// <summary>
    /// Gets a value indicating whether this instance is connected.
    /// </summary>
    /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
    bool IsConnected { get; }


    // Interface with which the service can be identified
    Guid Id { get; }


    /// <summary>
    /// Connects this instance.
    /// </summary>
    void Connect();


    /// <summary>
    /// Disconnect this instance.
    /// </summary>
    void Disconnect();

  }
}
