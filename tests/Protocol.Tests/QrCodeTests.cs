/*
 * Parses registration QR codes with RegisterDevice and checks the product class, product id,
 * serial number, key, device id and customer id they yield. A theory checks that QRCodeValidator
 * rejects malformed codes with the matching InvalidFormatExceptionType.
 */
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Register;

namespace Protocol.Tests;

public class QrCodeTests
{
    // Version 3: class 02, id 11, serial fragments 0000300|05|07|00001|0000042, customer 00, key.
    private const string ValidCode = "030211" + "0000300" + "05" + "07" + "00001" + "0000042" + "00" + "TUlJQklq";

    [Fact]
    public void ValidCodeGivesSerialKeyAndDeviceId()
    {
        var device = new RegisterDevice(ValidCode);

        Assert.Equal(2, device.RegisterDeviceData.SerialNumber.ProductClass);
        Assert.Equal(0x11, device.RegisterDeviceData.SerialNumber.ProductID);
        // 300 & 0xFF = 44, then the fragments keep their widths: 44|05|07|00001|0000042.
        Assert.Equal(440507000010000042UL, device.RegisterDeviceData.SerialNumber.SerialNo);
        Assert.Equal("TUlJQklq", device.RegistrationKey);
        // The device id is checked against the library's own derivation from serial number, class
        // and id rather than a literal.
        Assert.Equal(Device.CreateDeviceIDFromSerialNo(440507000010000042UL, 2, 0x11), device.RegisterDeviceId);
    }

    [Fact]
    public void VersionFourCodeEndingWithTheCustomerIdGivesTheCustomer()
    {
        // A version 4 code with nothing after the customer id field, so no registration key
        // follows.
        var device = new RegisterDevice("040211" + "0000300" + "05" + "07" + "00001" + "0000042" + "02");

        Assert.Equal(440507000010000042UL, device.RegisterDeviceData.SerialNumber.SerialNo);
        Assert.Equal(CustomerID.Cymero, device.CustomerID);
    }

    /// <summary>
    /// Each row pairs a code with the error type the validator must report; the first is 13
    /// characters against the 30 of a full code without key.
    /// </summary>
    [Theory]
    [InlineData("0302110000300", InvalidFormatExceptionType.LengthNotCorrect)]
    [InlineData("A30211000030005070000100000420", InvalidFormatExceptionType.StartsWithLetter)]
    [InlineData("000211000030005070000100000420", InvalidFormatExceptionType.StartsWithInvalidCharacters)]
    [InlineData("1$W1200$Y2100$X3000$B12$000000", InvalidFormatExceptionType.PossibleGateDataQrCode)]
    public void MalformedCodeIsRejected(string code, InvalidFormatExceptionType expected)
    {
        var ex = Assert.Throws<InvalidFormatException>(() => QRCodeValidator.Validate(code));
        Assert.Equal(expected, ex.InvalidFormatType);
    }
}
