/*
 * An immutable pair of preformatted texts for operating hours, one counted from initial
 * commissioning and one from the last maintenance.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview
{
    public struct OperatingHoursInformation
    {
        public OperatingHoursInformation(string sinceInitialCommissioning, string sinceLastMaintenance)
        {
            SinceInitialCommissioning = sinceInitialCommissioning;
            SinceLastMaintenance = sinceLastMaintenance;
        }

        public string SinceInitialCommissioning { get; }
        public string SinceLastMaintenance { get; }
    }
}
