/*
 * Analytics contract: a consent flag with methods to allow or deny collection, installation and
 * user identifiers, and one Task<bool> collector for each kind of data, including executed
 * channels and screen visits.
 */
using System;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Interfaces
{
    /// <summary>
    /// Where a channel run was started; passed to CollectExecutedChannel.
    /// </summary>
    public enum ChannelExecutionSource
    {
        App,
        Widget,
        Watch,
        CloseRangeNotification,
        ShortcutPhone,
        ShortcutWatch
    }

    public interface IDataAnalysisService : IDisposable
    {
        bool CollectingAnalyticsDataIsAllowed { get; }
        Guid AppInstallationId { get; }
        string UserId { get; }

        Task SetAllowCollectingAnalyticsDataAsync();

        Task DenyCollectingAnalyticsDataAsync();

        Task<bool> CollectDiagnosticData();

        Task<bool> CollectApplianceData();
        
        Task<bool> CollectTeachedChannels();

        /// <summary>
        /// Records one channel run together with its appliance, its trigger source and its time.
        /// </summary>
        Task<bool> CollectExecutedChannel(IAppliance executedAppliance, 
            IChannel executedChannel, ChannelExecutionSource channelExecutionSource, DateTime executionTime);

        Task<bool> CollectPurchaseData();

        Task<bool> CollectCommonAppData();

        Task<bool> CollectAllAnalyticsData();

        Task<bool> CollectScreenVisit(string screen);
    }
}
