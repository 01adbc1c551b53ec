namespace UTIL.StateReportHandling
{
    /// <summary>
    /// Basic interface for a report on current state
    /// </summary>
    public interface IStateReport
    {
        /// <summary>
        /// Message describing the state
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Statecode, how positive or negaitive the result is
        /// </summary>
        int Code { get; }

        /// <summary>
        /// Gets if this state is an error
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Gets if this state is a success
        /// </summary>
        bool IsSuccess { get; }
    }
}
