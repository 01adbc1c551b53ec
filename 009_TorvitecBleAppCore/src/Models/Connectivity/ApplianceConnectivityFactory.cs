/*
 * Builds the connectivity object handed out for an appliance. Every call creates a new scan-aware
 * wrapper and a new static snapshot. The live tracking instance is shared per DeviceId through a
 * cache of weak references, so wrappers created while an earlier tracking instance is still alive
 * see the same tracking state. Objects are built through child IoC containers, where the per-call
 * instances are registered as singletons so that constructor parameters resolve to them.
 */
namespace Torvitec.BleApp.Core.Models.Connectivity
{
    using System;
    using System.Collections.Generic;
    using Torvitec.App.Core.BlueConnect.Api.Devices;
    using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Configurations;

    using MvvmCross;
    using MvvmCross.IoC;

    using SAL.BlueConnect.API.Devices;

    public class ApplianceConnectivityFactory : IApplianceConnectivityFactory
    {
        #region Fields

        private readonly IApplicationConfiguration _applicationConfiguration;

        private readonly IDeviceExplorer _deviceExplorer;

        /// <summary>
        /// May be null; it is only used through a null-conditional check.
        /// </summary>
        private readonly IDeviceMocker _deviceMocker;

        private readonly IMvxIoCProvider _iocProvider;

        /// <summary>
        /// Keyed by DeviceId. The references are weak, so the cache does not keep tracking
        /// instances alive. A collected entry stays in the dictionary until the same id is
        /// requested again and its slot is overwritten.
        /// </summary>
        private readonly IDictionary<Guid, WeakReference<TrackingApplianceConnectivity>> _instances = new Dictionary<Guid, WeakReference<TrackingApplianceConnectivity>>();

        #endregion

        #region Ctor

        public ApplianceConnectivityFactory(
            IApplicationConfiguration applicationConfiguration,
            IDeviceExplorerProvider deviceExplorerProvider,
            IMvxIoCProvider iocProvider)
        {
            Torvitec.Core.Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Torvitec.Core.Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Torvitec.Core.Guard.NotNull(iocProvider, nameof(iocProvider));

            this._applicationConfiguration = applicationConfiguration;

            this._deviceExplorer = deviceExplorerProvider.DeviceExplorer;
            this._deviceMocker = deviceExplorerProvider.DeviceMocker;

            this._iocProvider = iocProvider;
        }

        #endregion

        #region IApplianceConnectivityFactory implementation

        public IApplianceConnectivity CreateConnectivityForAppliance(IAppliance appliance)
        {
            Torvitec.Core.Guard.NotNull(appliance, nameof(appliance));

            // We must ensure, that all instances access for such an appliance is synced.
            // Prohibit multiple instances for the same appliance at the same time (disregarding temp. references).
            lock (_instances)
            {
                // Comparing with true makes a null mocker count as not mocked. For a mocked id,
                // the explorer is asked for the device before tracking starts, and the returned
                // device is not kept here.
                if (_deviceMocker?.IsMock(appliance.DeviceId) == true)
                {
                    _deviceExplorer.DeviceById(appliance.DeviceId);
                }

                // Must stay inside the lock, because the cache lookup and insert in
                // CreateTrackingForAppliance have no synchronization of their own.
                var trackingInstance = CreateTrackingForAppliance(appliance);
                // The snapshot starts with the tracking instance's current connection state
                // instead of the default false.
                var staticInstance = CreateStatic(trackingInstance.IsConnected);
                
                // A fresh child container keeps these two singletons local to this one wrapper.
                var childIocProvider = _iocProvider.CreateChildContainer();
                childIocProvider.RegisterSingleton(trackingInstance);
                childIocProvider.RegisterSingleton(staticInstance);

                return childIocProvider.IoCConstruct<ScanawareApplianceConnectivity>();
            }
        }

        #endregion

        #region Methods

        private static StaticApplianceConnectivity CreateStatic(bool connected)
        {
            return new StaticApplianceConnectivity(connected);
        }

        /// <summary>
        /// Returns the cached tracking instance while it is still alive, and otherwise builds and
        /// caches a new one. Callers must already hold the lock on _instances.
        /// </summary>
        private TrackingApplianceConnectivity CreateTrackingForAppliance(IAppliance appliance)
        {
            // Here we have to check now if there is already an instance for such an appliance.
            if (_instances.TryGetValue(appliance.DeviceId, out var weakReference))
            {
                if (weakReference.TryGetTarget(out var storedResult))
                {
                    // The cached instance is repointed at the appliance object passed in, so the
                    // newest object for that DeviceId replaces the older one.
                    storedResult.Appliance = appliance;
                    return storedResult;
                }
            }

            var childIocProvider = _iocProvider.CreateChildContainer();
            // Registering the appliance lets TrackingApplianceConnectivity receive it through
            // constructor injection.
            childIocProvider.RegisterSingleton(appliance);

            var result = childIocProvider.IoCConstruct<TrackingApplianceConnectivity>();
            // The indexer assignment overwrites a dead weak reference left behind for the same id.
            _instances[appliance.DeviceId] = new WeakReference<TrackingApplianceConnectivity>(result);

            return result;
        }

        #endregion
    }
}
