/*
 * Describes a filter on menu changes, an optional index and value, plus the callback to run when a
 * change matches. Instances are immutable: ForIndex starts a filter, AndValue and Do each return a
 * new instance, and DoForAny builds one with no filter that MenuChangedInformer treats as matching
 * every change.
 */
using System;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class MenuChangedSubscription
    {
        #region Fields (1)

        private readonly Action<byte, short, short> _onMenuChangedCallback;

        #endregion Fields

        private MenuChangedSubscription(Action<byte, short, short> onMenuChanged)
        {
            _onMenuChangedCallback = onMenuChanged;
        }

        private MenuChangedSubscription(byte? index)
        {
            Index = index;
        }

        private MenuChangedSubscription(byte? index, short? value) : this(index)
        {
            Value = value;
        }

        private MenuChangedSubscription(byte? index, short? value, Action<byte, short, short> onMenuChanged) : this(index, value)
        {
            _onMenuChangedCallback = onMenuChanged;
        }

        #region Properties (2)

        public short? Value { get; }
        public byte? Index { get; }

        #endregion Properties

        #region Methods (4)

        // Public Methods (4) 

        public static MenuChangedSubscription ForIndex(byte index)
        {
            return new MenuChangedSubscription(index);
        }

        /// <summary>
        /// The new instance carries no callback, so Do must be the last call in a chain such as
        /// ForIndex(3).AndValue(1).Do(cb).
        /// </summary>
        public MenuChangedSubscription AndValue(short value)
        {
            return new MenuChangedSubscription(Index, value);
        }

        public static MenuChangedSubscription DoForAny(
            Action<byte, short, short> onMenuChanged)
        {
            return new MenuChangedSubscription(onMenuChanged);
        }

        public MenuChangedSubscription Do(Action<byte, short, short> onMenuChanged)
        {
            return new MenuChangedSubscription(Index, Value, onMenuChanged);
        }

        public void NotifyMenuChanged(
            byte index,
            short value,
            short oldValue)
        {
            // The callback receives index, new value and old value in that order; without a
            // callback nothing happens.
            _onMenuChangedCallback?.Invoke(index, value, oldValue);
        }

        #endregion Methods
    }
}
