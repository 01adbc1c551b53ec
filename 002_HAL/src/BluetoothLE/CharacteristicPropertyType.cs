using System;

namespace HAL.BluetoothLE
{
    /// <summary>
    /// Values are powers of two and may be combined. For example, Read | Notify = 18. Test a
    /// capability with (value &amp; Read) != 0.
    /// </summary>
    [Flags]
    public enum CharacteristicPropertyType
    {
        //
        // Summary:
        //     Characteristic can be broadcast
        Broadcast = 1,
        //
        // Summary:
        //     Characteristic can be read
        Read = 2,
        //
        // Summary:
        //     Apple adds support for an additional write-without-response type.
        //
        // Remarks:
        //     This value won't work on an Android device.To detect and/or use this type of
        //     write-without-response,your app should check that IsAppleWriteWithoutResponse
        //     of the business class is true.
        AppleWriteWithoutResponse = 4,
        //
        // Summary:
        //     Characteristic can be written without a response
        //
        // Remarks:
        //     Windows uses WriteWithResponse to represent both this type of write-without-response
        //     and AppleWriteWithoutResponse on iOS.
        WriteWithoutResponse = 8,
        //
        // Summary:
        //     Characteristic can be notified
        Notify = 16,
        //
        // Summary:
        //     Characteristic can be indicated
        Indicate = 32,
        //
        // Summary:
        //     Authenticated signed writes.The capability to support "authenticated signed"
        //     write operations during data writing.
        AuthenticatedSignedWrites = 64,
        //
        // Summary:
        //     If enabled, additional characteristic properties are defined in the characteristic
        //     extended properties descriptor.
        ExtendedProperties = 128,
        //
        // Summary:
        //     Require notification encryption as encryption is required to write the descriptor
        //
        // Remarks:
        //     Iternal value of Xamarin.Forms
        NotifyEncryptionRequired = 256,
        //
        // Summary:
        //     Require indication encryption as encryption is required to write the descriptor
        //
        // Remarks:
        //     Iternal value of Xamarin.Forms
        IndicateEncryptionRequired = 512
    }
}
