namespace SAL.BlueConnect.API.Devices.Register
{
    /// <summary>
    /// Determines enum for specific exception type if the scanned string is not the format we expecting for device registration
    /// </summary>
    public enum InvalidFormatExceptionType
    {
        /// <summary>
        /// One value per reason a scanned string fails the registration format check.
        /// PossibleGateDataQrCode marks input that looks like a different QR format rather than
        /// plain garbage.
        /// </summary>
        UnknownFormat,
        LengthNotCorrect,
        StartsWithLetter,
        StartsWithInvalidCharacters,
        PossibleGateDataQrCode
    }
}
