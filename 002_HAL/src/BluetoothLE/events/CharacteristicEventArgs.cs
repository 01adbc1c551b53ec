using System;

namespace HAL.BluetoothLE.events
{
    /// <summary>
    /// These codes are compared against CharacteristicEventArgs.GattStatus. Only 0x00 means
    /// success.
    /// </summary>
    public static class GATT_STATUS
    {
        /// <summary>
        /// Any value other than this one is an error code.
        /// </summary>
        public static int GATT_SUCCESS = 0x00;
        public static int GATT_INVALID_HANDLE = 0x01;
        public static int GATT_READ_NOT_PERMIT = 0x02;
        public static int GATT_WRITE_NOT_PERMIT = 0x03;
        public static int GATT_INVALID_PDU = 0x04;
        public static int GATT_INSUF_AUTHENTICATION = 0x05;
        public static int GATT_REQ_NOT_SUPPORTED = 0x06;
        public static int GATT_INVALID_OFFSET = 0x07;
        public static int GATT_INSUF_AUTHORIZATION = 0x08;
        public static int GATT_PREPARE_Q_FULL = 0x09;
        public static int GATT_NOT_FOUND = 0x0a;
        public static int GATT_NOT_LONG = 0x0b;
        public static int GATT_INSUF_KEY_SIZE = 0x0c;
        public static int GATT_INVALID_ATTR_LEN = 0x0d;
        public static int GATT_ERR_UNLIKELY = 0x0e;
        public static int GATT_INSUF_ENCRYPTION = 0x0f;
        public static int GATT_UNSUPPORT_GRP_TYPE = 0x10;
        public static int GATT_INSUF_RESOURCE = 0x11;
        public static int GATT_NOT_WRITE_CHARACTERISTIC = 0x12;

    }

    public class CharacteristicEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; private set; }

        /// <summary>
        /// The gatt success status. Access through the GATT class.
        /// </summary>
        public int GattStatus { get; private set; }

        /// <summary>
        /// The Bluetooth-platform native characteristic that this event relates to.
        /// </summary>
        /// <value>The native characteristic.</value>
        public object NativeCharacteristic { get; private set; }

        //
        // Summary:
        //     Gets the value.
        //
        // Value:
        //     The value.
        public byte[] Value { get; private set; }
        /// <summary>
        /// Value is never set here and stays null.
        /// </summary>
        public CharacteristicEventArgs(ICharacteristic characteristic, int gattStatus, object nativeCharacteristic)
        {
            Characteristic = characteristic;
            GattStatus = gattStatus;
            NativeCharacteristic = nativeCharacteristic;
        }
        /// <summary>
        /// Characteristic is always null here. Value is never null: a null argument becomes an
        /// empty array.
        /// </summary>
        public CharacteristicEventArgs(int gattStatus, object nativeCharacteristic, byte[] value)
        {
            Characteristic = null;
            GattStatus = gattStatus;
            NativeCharacteristic = nativeCharacteristic;
            if (value != null)
            {
                Value = value;
            }
            else
            {
                Value = new byte[0];
            }
        }
    }

    /// <summary>
    /// ErrorMessage can be reassigned after construction. All other members are fixed once built.
    /// </summary>
    public class CharacteristicErrorEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; private set; }
        /// <summary>
        /// The gatt success status. Access through the GATT class.
        /// </summary>
        public int GattStatus { get; private set; }

        /// <summary>
        /// The Bluetooth-platform native characteristic that this event relates to.
        /// </summary>
        /// <value>The native characteristic.</value>
        public object NativeCharacteristic { get; private set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }
        public CharacteristicErrorEventArgs(ICharacteristic characteristic, int gattStatus, object nativeCharacteristic, string errorMessage)
        {
            Characteristic = characteristic;
            GattStatus = gattStatus;
            NativeCharacteristic = nativeCharacteristic;
            ErrorMessage = errorMessage;
        }
    }
}
