/*
 * Contract for one exchange service of a serial port, identified by Id and name, that discovers
 * its data exchanges asynchronously, exposes them as a list and raises events for each discovery
 * and for errors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HAL.ComPort.Events;
using UTIL.StateReportHandling;

namespace HAL.ComPort
{
    public interface IComPortExchangeService : IDisposable
    {
        event EventHandler<ComPortDataExchangeEventArgs> OnComPortDataExchangeDiscovered;

        event EventHandler<ErrorReport> OnErrorOccured;

        Guid Id { get; }

        string PortExchangeServiceName { get; }

        IList<IComPortDataExchange> ComPortDataExchanges { get; }

        Task<IList<IComPortDataExchange>> DiscoverDataExchangesAsync();
    }
}
