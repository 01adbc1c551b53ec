/*
 * Contract for one serial port: connect at a chosen baud rate, discover the exchange services it
 * offers, and close the connection. Discovery, disconnection and errors are also reported as
 * events, while IsConnected and ComPortExchangeServices expose the current state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HAL.ComPort.Events;
using UTIL.StateReportHandling;

namespace HAL.ComPort
{
    public interface IComPort : IDisposable
    {
        event EventHandler<ComPortExchangeServiceEventArgs> OnComPortExchangeServicesDiscovered;

        event EventHandler OnComPortDisconnected;

        event EventHandler<ErrorReport> OnErrorOccured;


        string PortName { get; }

        bool IsConnected { get; }

        IList<IComPortExchangeService> ComPortExchangeServices { get; }

        Task<bool> TryToConnectAsync(int baudRate);

        Task<IList<IComPortExchangeService>> DiscoverExchangeServiceAsync();

        void CloseConnection();
    }
}
