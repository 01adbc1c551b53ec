/*
 * Carries the payload and file name that ControlReportExcelEncoder.Encode turns into a workbook.
 * The constructor rejects null for either value.
 */
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Sharing.ControlReport.Encode
{
    public class ControlReportExcelEncoderInput
    {
        public ControlReportExcelEncoderInput(ControlReportPayload controlReportPayload, string fileName)
        {
            Guard.NotNull(controlReportPayload, nameof(controlReportPayload));
            Guard.NotNull(fileName, nameof(fileName));

            ControlReportPayload = controlReportPayload;
            FileName = fileName;
        }

        /// <summary>
        /// These are read-only and internal, so only code in this assembly, such as the encoder,
        /// reads them.
        /// </summary>
        internal ControlReportPayload ControlReportPayload { get; }

        internal string FileName { get; }
    }
}
