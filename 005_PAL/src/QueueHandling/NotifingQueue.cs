/*
 * Abstract queue of disposable items that also exposes events for received, sent and failed data.
 * Dispose only empties the queue. StartUpdates is an empty hook for subclasses to override.
 * EmptyQueue gives a MemoryStream queue whose events hold no-op handlers, used as the shared
 * Empty.
 */
using PAL.Streaming;
using System;
using System.Collections.Generic;
using UTIL.StateReportHandling;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace PAL.QueueHandling
{
    public abstract class NotifingQueue<T> : Queue<T>, IDisposable where T : class, IDisposable
    {
        /// <summary>
        /// A static field in a generic type exists once per closed type, so each
        /// NotifingQueue&lt;T&gt; gets its own EmptyQueue instance.
        /// </summary>
        public static readonly NotifingQueue<System.IO.MemoryStream> Empty = new EmptyQueue();

        public abstract event EventHandler OnDataReceived;
        public abstract event EventHandler<ErrorEventArgs> OnError;
        public abstract event EventHandler OnDataSend;

        public NotifingQueue()
        {

        }

        public virtual void Dispose()
        {
            // Queue<T>.Clear removes the items without calling Dispose on them, even though T is
            // IDisposable.
            Clear();
        }


        public virtual void StartUpdates()
        { }
    }


    internal class EmptyQueue : NotifingQueue<System.IO.MemoryStream>
    {
        public override event EventHandler OnDataReceived = delegate { };
        public override event EventHandler<ErrorEventArgs> OnError = delegate { };
        public override event EventHandler OnDataSend = delegate { };

        public override void StartUpdates()
        {
            base.StartUpdates();
        }
    }
}
