/*
 * Stages of initial commissioning, from the wizard through learning trips.
 */
namespace Torvitec.BlueControl.Core.Commissioning
{
    public enum InitialCommissioningState
    {
        CommissionWizard,
        Overview,
        FinishingLearningTrips,
        FinishedLearningTrips,
    }
}
