using PAL.QueueHandling;
using PAL.Streaming;
using System;
using System.IO;
using UTIL.Helper;
using UTIL.Logging;

namespace PAL.RemoteDevices
{

    public class BroadcastEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the array reference that was passed in.
        /// </summary>
        public byte[] Data { get; private set; }
        public BroadcastEventArgs(byte[] data)
        {
            Data = data;
        }
    }

    public abstract class RemoteDevice : IDisposable
    {
        public static readonly RemoteDevice Empty = new EmptyDevice();

        public abstract event EventHandler<BroadcastEventArgs> OnBroadcastChanged;
        public abstract event EventHandler<int> OnSignalStrengthChanged;
        /// <summary>
        /// Readiness is raised separately from OnConnected; SeriellStreamDevice raises these two
        /// once a stream has been assigned.
        /// </summary>
        public abstract event EventHandler OnRxReady;
        public abstract event EventHandler OnTxReady;
        public abstract event EventHandler OnConnected;
        public abstract event EventHandler OnConnectFailed;
        public abstract event EventHandler OnDisconnected;

        public abstract NotifingStream TxStream { get; }
        public abstract NotifingStream RxStream { get; }
        public abstract NotifingQueue<MemoryStream> RxQueue { get; }
        public abstract Guid Id { get; }

        public abstract byte[] BroadcastData { get; set; }
        public abstract int SignalStrength { get; }        

        public abstract void Connect();
        /// <summary>
        /// In SeriellStreamDevice, rate is passed on to the port's TryToConnectAsync.
        /// </summary>
        public abstract void Connect(int rate);
        public abstract void Disconnect();

        public abstract void Dispose();
    }

    internal class EmptyDevice : RemoteDevice
    {
        public override NotifingStream TxStream => NotifingStream.Emtpy;
        public override NotifingStream RxStream => NotifingStream.Emtpy;
        public override NotifingQueue<MemoryStream> RxQueue => NotifingQueue<MemoryStream>.Empty;
        public override Guid Id => Guid.Empty;

        /// <summary>
        /// Starts as an empty array, so BroadcastData is not null until Dispose sets it to null.
        /// </summary>
        private byte[] _data = new byte[0];
        public override byte[] BroadcastData { get => _data; set => _data = value; }
        /// <summary>
        /// Fixed value returned by SignalStrength; nothing in this class changes it.
        /// </summary>
        private int _rssi = -127;
        public override int SignalStrength => _rssi;

        public override event EventHandler<BroadcastEventArgs> OnBroadcastChanged = delegate { };
        public override event EventHandler<int> OnSignalStrengthChanged = delegate { };
        public override event EventHandler OnRxReady = delegate { };
        public override event EventHandler OnTxReady = delegate { };
        public override event EventHandler OnConnected = delegate { };
        public override event EventHandler OnDisconnected = delegate { };
        public override event EventHandler OnConnectFailed = delegate { };

        public override void Connect()
        {
            Log.Warn($"Ups Something went wrong... (Using method Connect() on RemoteDevice.Empty)");
        }

        public override void Disconnect()
        {
            Log.Warn($"Ups Something went wrong... (Using method Disconnect() on RemoteDevice.Empty)");
        }

        public override void Dispose()
        {
            // TxStream and RxQueue return shared static instances, so disposing RemoteDevice.Empty
            // disposes those shared objects as well.
            BroadcastData = null;
            TxStream.Dispose();
            RxQueue.Dispose();
        }

        public override void Connect(int rate)
        {
            Log.Warn($"Ups Something went wrong... (Using method Connect() on RemoteDevice.Empty)");
        }
    }
}
