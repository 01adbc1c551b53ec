namespace Torvitec.App.Core.Models.Scanning.DataCodes
{
    /// <summary>
    /// Values start at 1, so 0 is not a defined format.
    /// </summary>
    public enum DataCodeFormat
    {
        QrCode = 1,
        DataMatrix = 2
    }
}
