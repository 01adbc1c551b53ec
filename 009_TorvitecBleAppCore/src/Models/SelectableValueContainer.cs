using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// This class is used to indicate which value in a Setting was last modified and
    /// which module setting was selected.
    /// </summary>
    public class SelectableValueContainer
    {
        /// <summary>
        /// Held weakly so this container never keeps the sender alive.
        /// </summary>
        private readonly WeakReference<object> _sender;

        public SelectableValueContainer(byte identifier)
        {
            Identifier = identifier;
        }

        /// <summary>
        /// A null sender is rejected here; the one-argument constructor leaves the sender absent.
        /// </summary>
        public SelectableValueContainer(byte identifier, object sender)
            : this(identifier)
        {
            Guard.NotNull(sender, nameof(sender));

            _sender = new WeakReference<object>(sender);
        }

        /// <summary>
        /// Identifies which value was changed
        /// </summary>
        /// <value>The identifier.</value>
        public byte Identifier { get; }

        /// <summary>
        /// Indicates which setting name was selected and has to be edited
        /// </summary>
        /// <value>The selected appliance property.</value>
        public object Sender
        {
            // Returns null when no sender was given or it has been collected.
            get
            {
                object sender = null;
                _sender?.TryGetTarget(out sender);
                return sender;
            }
        }
    }
}
