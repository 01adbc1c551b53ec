using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    /// Represents a service to construct a <see cref="IStage"/> with given parameters.
    /// </summary>
    public interface IStageConstructionService
    {
        /// <summary>
        /// Constructs a <see cref="IStage"/> with given IoC parameters.
        /// </summary>
        /// <typeparam name="TStage">The stage type to construct.</typeparam>
        /// <param name="ioCProvider">The IoC provider to construct <typeparamref name="TStage"/>.</param>
        /// <param name="arguments">The IoC parameters to construct <typeparamref name="TStage"/>.</param>
        /// <returns>The constructed stage instance.</returns>
        IStage Construct<TStage>(IMvxIoCProvider ioCProvider, params object[] arguments) where TStage : class, IStage;
    }
}
