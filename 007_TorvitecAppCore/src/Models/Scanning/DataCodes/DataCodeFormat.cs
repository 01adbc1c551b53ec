namespace Torvitec.App.Core.Models.Scanning.DataCodes
{
    /// <summary>
    /// Unknown (0) is a code of no supported format; Datacode stands for either format a
    /// control's code may come in.
    /// </summary>
    public enum DataCodeFormat
    {
        Unknown = 0,
        QrCode = 1,
        DataMatrix = 2,
        Datacode = QrCode | DataMatrix
    }
}
