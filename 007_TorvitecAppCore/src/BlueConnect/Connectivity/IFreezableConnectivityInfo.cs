namespace Torvitec.App.Core.BlueConnect.Connectivity
{
    /// <summary>
    /// While frozen, IsConnected keeps the value it had at Freeze; Melt lets it follow the real
    /// connectivity again.
    /// </summary>
    public interface IFreezableConnectivityInfo : IConnectivityInfo
    {
        /// <summary>
        /// Freezing the connectivity info to its current state at the point in time when this method is called.
        /// </summary>
        void Freeze();

        /// <summary>
        /// Melting a frozen connectivity info to propagate the real connectivity state.
        /// </summary>
        void Melt();
    }
}
