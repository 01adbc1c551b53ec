using System;
using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.Settings.ValueSelection
{
    /// <summary>
    /// This class defines a collection of values selectable by a user
    /// </summary>
    public class SelectableValueCollection : List<SelectableValue>
    {
            /// <summary>
            /// Weak, so the collection never keeps the sender alive. Sender is null when built from
            /// an identifier alone or after collection.
            /// </summary>
            private readonly WeakReference<object> _sender;

        public byte Identifier { get; }

        public string Title { get; set; }

        /// <summary>
        /// Gets the setting that has to be edited.
        /// </summary>
        /// <value>The PropertyReading.</value>
        public object Sender
        {
            get
            {
                object sender = null;
                _sender?.TryGetTarget(out sender);
                return sender;
            }
        }

        /// <summary>
        /// Takes the identifier and the current sender from the container; if that sender is
        /// already gone, Sender is null.
        /// </summary>
        public SelectableValueCollection(SelectableValueContainer valueContainer, string title = null) : this(valueContainer.Identifier, title)
        {
            _sender = new WeakReference<object>(valueContainer.Sender);
        }

        public SelectableValueCollection(byte identifier, string title = null)
        {
            Identifier = identifier;
            Title = title;
        }
    }
}
