namespace Torvitec.BlueControl.Core.Commissioning
{
    /// <summary>
    /// The steps of first commissioning, in order.
    /// </summary>
    public enum InitialCommissioningState
    {
        BaseData,
        Overview,
        FinishingLearningTrips,
        FinishedLearningTrips,
    }
}
