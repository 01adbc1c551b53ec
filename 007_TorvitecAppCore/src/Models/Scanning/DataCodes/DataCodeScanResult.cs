using Torvitec.Core;

namespace Torvitec.App.Core.Models.Scanning.DataCodes
{
    /// <summary>
    /// The content of a scanned code together with the format it was read in.
    /// </summary>
    public class DataCodeScanResult
    {
        public DataCodeScanResult(DataCodeFormat format, string content)
        {
            Guard.NotNull(content, nameof(content));

            Format = format;
            Content = content;
        }

        public static DataCodeScanResult FromQrCode(string content) => new DataCodeScanResult(DataCodeFormat.QrCode, content);

        public DataCodeFormat Format { get; }

        public string Content { get; }

        /// <summary>
        /// True when the code's format is one of the given formats.
        /// </summary>
        public bool IsFormat(DataCodeFormat format) => (Format & format) != 0;
    }
}
