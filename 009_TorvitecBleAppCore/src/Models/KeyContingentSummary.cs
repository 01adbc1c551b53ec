using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    public class KeyContingentSummary
    {
        public uint TotalRemainingContingent { get; }

        // Provide indiviudal consumptions (eg. ships up)
        public IReadOnlyList<SharedKeyInformation> ImpactingKeyShares { get; }

        // Provide also the keyes that have 'ONLY' no contingent (like ROOT key)
        public IReadOnlyList<SharedKeyInformation> NotImpactingKeyShares { get; }

        /// <summary>
        /// Both lists are required and stored as given. totalContingent is stored unchanged.
        /// </summary>
        public KeyContingentSummary(uint totalContingent, IReadOnlyList<SharedKeyInformation> impactingKeys, IReadOnlyList<SharedKeyInformation> notImpactingKeys)
        {
            Guard.NotNull(impactingKeys, nameof(impactingKeys));
            Guard.NotNull(notImpactingKeys, nameof(notImpactingKeys));
            TotalRemainingContingent = totalContingent;
            ImpactingKeyShares = impactingKeys;
            NotImpactingKeyShares = notImpactingKeys;
        }

    }
}
