using System;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Filter on menu number and value plus a callback taking number and value; each builder
    /// returns a new instance, as <see cref="MenuChangedSubscription"/> does for menu changes.
    /// </summary>
    public class SequenceEventSubscription
    {
        private readonly Action<byte, short> _onSequenceEventStarted;

        private SequenceEventSubscription(byte? number, short? value, Action<byte, short> onSequenceEventStarted)
        {
            Number = number;
            Value = value;
            _onSequenceEventStarted = onSequenceEventStarted;
        }

        public byte? Number { get; }
        public short? Value { get; }

        public static SequenceEventSubscription ForNumber(byte number) => new SequenceEventSubscription(number, null, null);

        public static SequenceEventSubscription DoForAny(Action<byte, short> onSequenceEventStarted) => new SequenceEventSubscription(null, null, onSequenceEventStarted);

        public SequenceEventSubscription AndValue(short value) => new SequenceEventSubscription(Number, value, null);

        public SequenceEventSubscription Do(Action<byte, short> onSequenceEventStarted) => new SequenceEventSubscription(Number, Value, onSequenceEventStarted);

        public void NotifySequenceEventStarted(byte number, short value)
        {
            _onSequenceEventStarted?.Invoke(number, value);
        }
    }
}
