/*
 * Adapter contract that lists available serial ports, connects to one by name and baud rate, and
 * exposes the connected ports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UTIL.StateReportHandling;

namespace HAL.ComPort
{
    public interface IComPortAdapter : IDisposable
    {
        event EventHandler<ErrorReport> OnErrorOccured;

        IList<IComPort> ConnectedComPorts { get; }

        Task<bool> TryConnectAsync(string portName, int baudrate);

        Task<IList<IComPort>> AvailableComPortsAsync();
    }
}
