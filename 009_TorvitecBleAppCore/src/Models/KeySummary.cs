/*
 * A plain mutable struct of display texts and flags for one key, plus its access level. Being a
 * struct, it is copied whenever it is assigned or passed.
 */
namespace Torvitec.BleApp.Core.Models
{
    public struct KeySummary
    {
        public string UsageInformation;

        public bool HasUsageInformation;

        public string DateValidityPrefix;

        public string DateValidityDetail;

        public bool ShowDateSpan;

        public bool IsInaccessible;

        public string InaccessabilityMessage;

        public UserAccessLevel AccessLevel;
    }
}
