/*
 * Three event data classes for serial port exchange: received bytes with the exchange they came
 * from, a discovered data exchange, and a discovered exchange service. Only the first derives from
 * EventArgs; the other two are plain classes, each holding a single value set in its constructor.
 */
using System;

namespace HAL.ComPort.Events
{
    public class ComPortDataEventArgs : EventArgs
    {
        private byte[] _portData;
        private IComPortDataExchange _comportDataExchange;

        /// <summary>
        /// Returns the very array passed to the constructor, not a copy, so a handler that changes
        /// its contents changes what later handlers see.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _portData;
            }
        }

        public IComPortDataExchange ComPortDataExchange
        {
            get
            {
                return _comportDataExchange;
            }
        }

        public ComPortDataEventArgs(IComPortDataExchange comPortDataExchange, byte[] portData)
        {
            _portData = portData;
            _comportDataExchange = comPortDataExchange;
        }

    }

    public class ComPortDataExchangeEventArgs
    {
        public IComPortDataExchange ComPortDataExchange { get; private set; }

        public ComPortDataExchangeEventArgs(IComPortDataExchange comPortDataExchange)
        {
            this.ComPortDataExchange = comPortDataExchange;
        }
    }

    public class ComPortExchangeServiceEventArgs
    {
        public IComPortExchangeService ComPortExchangeService { get; private set; }

        public ComPortExchangeServiceEventArgs(IComPortExchangeService comPortExchangeService)
        {
            this.ComPortExchangeService = comPortExchangeService;
        }
    }
}
